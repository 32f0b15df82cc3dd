/*
 * Registers message types found by reflection: each concrete class in an assembly that is
 * assignable to XmlMessage, optionally limited to one namespace, is created through its public
 * parameterless constructor, and Register is called on that instance.
 */
using System;
using System.Reflection;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging
{
    public class XmlMessageInitializer
    {

        protected static void InitMessages(Assembly assembly)
        {
            InitMessages(assembly, null);
        }


        protected static void InitMessages(Assembly assembly, string classNamespace)
        {
            Type xmlMessageType = typeof(XmlMessage);

            Type[] classes = assembly.GetTypes();
            foreach (Type type in classes)
            {
                if (!type.IsInterface && !type.IsAbstract && xmlMessageType.IsAssignableFrom(type))
                {
                    // The namespace must match exactly, so nested namespaces are excluded; null
                    // accepts all.
                    if (classNamespace == null || classNamespace.Equals(type.Namespace))
                    {
                        ConstructorInfo ctor = type.GetConstructor(new Type[] { });
                        // Types without a public parameterless constructor are skipped without a
                        // log entry.
                        if (ctor != null)
                        {
                            XmlMessage exampleMessage = (XmlMessage)Activator.CreateInstance(type);
                            exampleMessage.Register();
                        }
                    }
                }
            }
        }

    }
}
