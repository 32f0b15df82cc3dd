/*
 * Registers the XML messages of this class's namespace in the executing assembly by passing both
 * to the inherited InitMessages, at most once per process.
 */
using System.Reflection;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;


namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    public class ModelingMessageInitializer : XmlMessageInitializer
    {
        private static bool initialized = false;

        static ModelingMessageInitializer()
        {
        }

        public static void InitMessages()
        {
            if (!initialized)
            {
                // The flag is set before registration runs, so any later call returns without
                // doing anything.
                initialized = true;
                InitMessages(Assembly.GetExecutingAssembly(), typeof(ModelingMessageInitializer).Namespace);
            }
        }
    }
}
