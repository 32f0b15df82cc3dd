/*
 * Registers the XML message types found in this assembly under this class's namespace with the
 * base initializer. Once the static flag is set, later calls return without doing anything.
 */
using System.Reflection;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	/// <summary>
	/// Class used for JobSpoolerHost messages init functions
	/// </summary>
	public class JobServerManagerMessageInitializer : XmlMessageInitializer
	{
		private static bool initialized = false;
		public static void InitMessages()
		{
			if (!initialized)
			{
				initialized = true;
				JobServerManagerMessageInitializer.InitMessages(
					Assembly.GetExecutingAssembly(), typeof(JobServerManagerMessageInitializer).Namespace);
			}
		}
	}
}
