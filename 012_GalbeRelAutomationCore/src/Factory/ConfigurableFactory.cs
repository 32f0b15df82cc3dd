/*
 * Creates a T from the type named in ClassName when one is set, and otherwise, or when that fails,
 * from the default implementation C.
 */
using GalbeRel.AutomationCore.Logging;
using System;
using System.Xml.Serialization;

namespace GalbeRel.AutomationCore.Factory
{
    public class ConfigurableFactory<T, C> : IConfigurableFactory<T> where C : T, new()
    {
        private String className;

        public ConfigurableFactory()
        {
        }

        public String ClassName
        {
            get
            {
                return className;
            }

            set
            {
                className = value;
            }
        }

        /// <summary>
        /// Type.GetType with throwOnError true raises for an unknown name; that, a failing
        /// constructor or a failed cast is logged, and the method falls through to new C(), so a
        /// bad name yields the default type.
        /// </summary>
        public T CreateInstance()
        {
            if (className != null)
            {
                try
                {
                    Type type = Type.GetType(className, true);
                    return (T)Activator.CreateInstance(type);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }

            return new C();
        }
    }
}
