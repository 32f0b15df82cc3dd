using System;
using System.Collections.Generic;
using System.Reflection;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Factory
{
    /// <summary>
    /// Used to create instances of objects in a specific assembly
    /// that implement a particular interface type.
    /// </summary>
    public class ObjectFactory<T> : ObjectFactoryBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectFactory{T}"/> class.
        /// </summary>
        /// <param name="assembly">The assembly in which all instances should reside</param>
        /// <param name="otherBaseTypes">Base types that objects can only inherit from, 
        /// addition to <typeparamref name="T"/>. When this argument is null only types implementing
        /// <typeparamref name="T"/> are valid.
        /// </param>
        public ObjectFactory(Assembly assembly, params Type[] otherBaseTypes)
            : base(assembly, typeof(T), otherBaseTypes)
        {
        }

        /// <summary>
        /// Creates instances of all known types.
        /// </summary>
        /// <returns>All instances of the implementations that were found in the registered assembly.</returns>
        public List<T> CreateInstances()
        {
            return CreateInstances(null);
        }

        /// <summary>
        /// Creates instances of all known types.
        /// </summary>
        /// <param name="acceptArgs">Additional args that implementations with an empty constructor
        /// need to match before they are registered.</param>
        /// <returns></returns>
        public List<T> CreateInstances(object[] acceptArgs)
        {
            return CreateInstances(acceptArgs, null);
        }

        /// <summary>
        /// Creates instances of all known types.
        /// </summary>
        /// <param name="acceptArgs">Additional args that implementations with an empty constructor
        /// need to match before they are registered.</param>
        /// <param name="constructorArgs"></param>
        /// <returns>All the registered instances.</returns>
        public List<T> CreateInstances(object[] acceptArgs, object[] constructorArgs)
        {
            return CreateInstances(acceptArgs, constructorArgs, false);
        }

        /// <summary>
        /// Creates instances of all implementations of the first one
        /// that accepts the given arguments.
        /// </summary>
        /// <param name="acceptArgs">Additional args that implementations with an empty constructor
        /// need to match before they are registered.</param>
        /// <param name="constructorArgs"></param>
        /// <param name="stopAfterFirst">Whether to stop after the first matching implementation was found or whether
        /// the <code>ITypeProperties.Accepts</code> method should be called for each implementation.</param>
        /// <returns></returns>
        private List<T> CreateInstances(object[] acceptArgs, object[] constructorArgs, bool stopAfterFirst)
        {
            List<T> list = new List<T>();

            foreach (Type t in RegisteredTypes)
            {
                try
                {
                    // A null constructorArgs uses the parameterless constructor. Types without a
                    // matching constructor throw, get logged, and are skipped.
                    T instance = (T)Activator.CreateInstance(t, constructorArgs);
                    // Every type is instantiated before filtering, so constructors of rejected
                    // types still run.
                    if (instance != null)
                    {
                        if (acceptArgs == null)
                        {
                            list.Add(instance);
                        }
                        else
                        {
                            // When acceptArgs is given, only ITypeProperties implementations can
                            // be chosen; others are logged as errors.
                            ITypeProperties typeProperties = instance as ITypeProperties;
                            if (typeProperties != null)
                            {
                                if (typeProperties.Accepts(acceptArgs))
                                    list.Add(instance);
                            }
                            else
                            {
                                Logger.Error("Class " + instance.GetType() + " doesn't implement ITypeProperties");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e.ToString());
                }

                // The check runs after the catch, so a type that failed doesn't stop the loop.
                if (stopAfterFirst && list.Count > 0)
                    break;
            }

            return list;
        }

        /// <summary>
        /// Writes a list of the registered classes to the log.
        /// </summary>
        public void LogRegisteredTypes()
        {
            LoggerEntry entry = Logger.CreateEntry("Registered implementations of '" + typeof(T).Name + "'");
            foreach (Type type in RegisteredTypes)
                entry.AppendLine(type.Name);
            entry.Close();
        }
    }
}
