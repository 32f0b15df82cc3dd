/*
 * Registers the message types in this namespace of the executing assembly with the XML message
 * layer; the static flag turns repeat calls into no-ops.
 */
using System.Reflection;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	public class JobServerManagerMessageInitializer : XmlMessageInitializer
	{
		static bool initialized = false;
		
		/// <summary>
		/// Registers themselves with the Message class
		/// </summary>
		public static void InitMessages()
		{
			if (! initialized)
			{
				initialized = true;
				InitMessages(Assembly.GetExecutingAssembly(), typeof(JobServerManagerMessageInitializer).Namespace);
			}
		}
	}
}
