using System.Reflection;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
	/// <summary>
	/// All messages used by the jobserver will be initialized here. 
	/// Call 'InitMessages' before you use any message, 
	/// otherwise your code will raise a 'MessageNotRegisteredException'
	/// 
	/// Extend this class to work with your extended messages
	/// </summary>
	public class JobServerMessageInitializer : XmlMessageInitializer
	{
		/// <summary>
		/// This static flag has no lock, so two threads calling InitMessages at the same time may
		/// both run the registration.
		/// </summary>
		private static bool initialized = false; 
		
		public static void InitMessages()
		{
			if (!initialized)
			{
				// Basic messages are registered first, then every message type in this assembly's
				// namespace.
				BasicMessageInitializer.InitMessages();
				XmlMessageInitializer.InitMessages(Assembly.GetExecutingAssembly(),
								   typeof(JobServerMessageInitializer).Namespace);
				initialized = true;
			}
		}//InitMessages()

	}//class

}//namespace
