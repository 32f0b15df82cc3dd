/*
 * Initializes the job server's messages once: the basic messages first, then those of this
 * assembly under this class's namespace.
 */
using GalbeRel.AutomationCore.Messaging;
using System.Reflection;

namespace GalbeRel.JobServer.Messaging
{
	public class JobServerMessageInitializer : XmlMessageInitializer
	{
		/// <summary>
		/// Set only after both calls return, so if either call throws it stays false and a later
		/// call runs both again.
		/// </summary>
		static bool initialized = false;

		public static void InitMessages()
		{
			if (!initialized)
			{
				BasicMessageInitializer.InitMessages();
                XmlMessageInitializer.InitMessages(System.Reflection.Assembly.GetExecutingAssembly(), typeof(JobServerMessageInitializer).Namespace);
				initialized = true;
			}
		}
	}
}
