using System;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Factory
{
    /// <summary>
    /// A generic, configurable factory. When configured it will instantiate a class.
    /// </summary>
    /// <typeparam name="T">The type to create via this factory</typeparam>
    /// <typeparam name="C">The default type for the type T</typeparam>
    public class ConfigurableFactory<T, C> : GalbeRel.AutomationCore.Factory.IConfigurableFactory<T> where C : T, new()
    {
        private String className = null;

        /// <summary>
        /// The configured class name.
        /// </summary>
        public String ClassName
        {
            get { return className; }
            set { className = value; }
        }

        /// <summary>
        /// Create an instance of type T either of the default type or according to this factory's configuration.
        /// </summary>
        /// <returns></returns>
        public T CreateInstance()
        {
            // A configured class name takes precedence; if loading or creating it fails, the error
            // is logged and the default type C is used.
            if (className != null)
            {
                try
                {
                    // With throwOnError true, an unknown name throws here and does not return
                    // null.
                    Type type = Type.GetType(className, true);
                    return (T)(System.Activator.CreateInstance(type));
                }
                catch(Exception e)
                {
                    Logger.Error(e);
                }
            }
            // For a value type C, default(C) is non-null and returned; for a reference type a new
            // C is created.
            return default(C) != null ? default(C) : new C();
        }
    }
}
