/*
 * Registers this assembly's message types once; a static flag makes later calls return without
 * scanning again.
 */
using System.Reflection;

namespace GalbeRel.AutomationCore.Messaging
{
    public class BasicMessageInitializer : XmlMessageInitializer
    {

        public static void InitMessages()
        {
            if (!initialized)
            {
                XmlMessageInitializer.InitMessages(Assembly.GetExecutingAssembly());
                initialized = true;
            }
        }


        private static bool initialized;
    }
}
