using System.Reflection;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    /// <summary>
    /// Initializes all XmlMessages of the Modeling JobServer environment. Services that want to use
    /// these messages must invoke the static <c>InitMessages()</c> method of this qclass before
    /// using them.
    /// </summary>
    public class ModelingMessageInitializer : XmlMessageInitializer
    {
        /// <summary>
        /// Guards against registering the messages twice. The flag is set before the work and
        /// without a lock, so concurrent first calls are not serialized.
        /// </summary>
        private static bool initialized = false;

        static ModelingMessageInitializer()
        {
        }

        /// <summary>
        /// Initializes the messages of the JobServer. As this method must be invoked to initialize
        /// the messages that are actually part to JobServer(SD) assembly (<b>ThisAssembly</b>) it
        /// must be invoked explicitly.
        /// </summary>
        public static void InitMessages()
        {
            if (!initialized)
            {
                initialized = true;
                // Registers only the message types in this assembly whose namespace matches this
                // class's namespace, so new messages must live in it to be found.
                InitMessages(Assembly.GetExecutingAssembly(), typeof(ModelingMessageInitializer).Namespace);
            }
        }
    }
}
