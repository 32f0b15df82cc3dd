/*
 * Scans an assembly and registers one instance of each concrete XmlMessage subclass, optionally
 * only those in one namespace.
 */
using System;
using System.Reflection;

namespace GalbeRel.AutomationCore.Messaging {
    public class XmlMessageInitializer {
        protected static void InitMessages(Assembly assembly) {
            InitMessages(assembly, null);
        }

        protected static void InitMessages(Assembly assembly, String classNamespace) {
            // Find all types and register all classes that are
            // subclasses of XmlMessage.
            Type xmlMessageType = typeof(XmlMessage);

            Type[] types = assembly.GetTypes();
            foreach(Type type in types) {
                if (!type.IsInterface && !type.IsAbstract && xmlMessageType.IsAssignableFrom(type)) {
                    // The namespace match is exact: a null filter accepts every namespace, and
                    // sub-namespaces of the given one are not included.
                    if(classNamespace == null || classNamespace.Equals(type.Namespace)) {
                        // Only a public parameterless constructor is found; types without one are
                        // skipped without notice.
                        ConstructorInfo constructor = type.GetConstructor(new Type[0]);
                        if(constructor != null) {
                            XmlMessage message = (XmlMessage) Activator.CreateInstance(type);
                            message.Register();
                        }
                    }
                }
            }
        }
    }
}
