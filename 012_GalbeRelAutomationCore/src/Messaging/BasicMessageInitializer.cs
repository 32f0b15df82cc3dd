/*
 * Registers each concrete XmlMessage type in this assembly that has a public parameterless
 * constructor, once; the flag makes later calls return immediately.
 */
using System.Reflection;
using GalbeRel.AutomationCore.Logging;


namespace GalbeRel.AutomationCore.Messaging {
    public class BasicMessageInitializer : XmlMessageInitializer {
        private static bool initialized = false;
        
    	public static void InitMessages() {
            if (!initialized) {
                InitMessages(Assembly.GetExecutingAssembly());
                initialized = true;
            }
        }
    }
}
