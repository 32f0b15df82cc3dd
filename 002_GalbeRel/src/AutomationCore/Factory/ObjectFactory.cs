using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Factory
{
    /// <summary>
    /// Factory for classes that have a public zero-arg constructor and that derive or implement
    /// at least from one base type.
    /// </summary>
    public class ObjectFactoryBase
    {
        #region Constructor, Attributes etc.

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="assembly">Use this assembly to find all implementations for the base type.
        /// May be null when no assembly should be searched initially, e.g if the factory is used for
        /// dynamically loaded assemblies.</param>
        /// <param name="baseType">This base or a derived type must be implemented by the final class</param>
        /// <param name="otherBaseTypes">Other optional base types that the final class must implement</param>
        public ObjectFactoryBase(Assembly assembly, Type baseType, params Type[] otherBaseTypes)
        {
            // The first entry is the primary base type; the loading log messages use its name.
            baseTypes.Add(baseType);
            foreach(Type t in otherBaseTypes)
            {
                baseTypes.Add(t);
            }

            // A null assembly leaves the factory empty until types are registered from files or
            // directories.
            if (assembly != null)
            {
                RegisterTypes(assembly);
            }
        }

        /// <summary>
        /// All registered types as List of <see cref="Type">Types</see>
        /// </summary>
        protected List<Type> RegisteredTypes
        {
            get { return registeredTypes; }
        }

        #endregion Constructor, Attributes etc.
        #region static members

        private static Type typePropertiesType = typeof(ITypeProperties);

        #endregion

        #region private members

        private List<Type> baseTypes = new List<Type>();
        private List<Type> registeredTypes = new List<Type>();

        #endregion private members
        #region Public and protected methods

        /// <summary>
        /// Determines whether the specified type is registered.
        ///	</summary>
        /// <param name="type">The type to check</param>
        /// <returns><b>true</b> if the specified type is registered, else <b>false</b>.
        ///	</returns>
        public bool IsRegistered(Type type)
        {
            foreach (Type t in registeredTypes)
            {
                if (t.Equals(type))
                {
                    return true;
                }
            }
            return false;
        }

        private bool AddType(Type type)
        {
            // Locking makes the duplicate check and the add one step, so concurrent loads cannot
            // register a type twice.
            lock (registeredTypes)
            {
                if (IsRegistered(type))
                {
                    Logger.Warning("Type '" + type + "' already registered");
                    return false;
                }
                registeredTypes.Add(type);
                return true;
            }
        }

        /// <summary>
        /// Registers and individual type which must
        /// </summary>
        /// <param name="type">The type to register in the factory</param>
        /// <returns><B>True</B> if the type has been added to the list.</returns>
        public bool RegisterType(Type type)
        {
            // Interfaces and abstract classes cannot be instantiated, so they are rejected before
            // the base type checks.
            if (type.IsInterface || type.IsAbstract)
            {
                return false;
            }

            // Every base type must be assignable from the candidate; one miss rejects the type.
            foreach (Type implementedInterface in baseTypes)
            {
                if (!implementedInterface.IsAssignableFrom(type))
                {
                    return false;
                }
            }

            // Only types with a public zero-arg constructor are stored, yet true is returned
            // either way once the base type checks pass.
            if (type.GetConstructor(new Type[0]) != null)
            {
                AddType(type);
            }
            return true;
        }

        /// <summary>
        /// Scans the given <see cref="Assembly"/> for types (classes) implementing
        /// the interface specified during the creation.
        /// </summary>
        /// <param name="assembly">The assembly to scan.</param>
        public void RegisterTypes(Assembly assembly)
        {
            // GetTypes throws if any type in the assembly fails to load; the file and directory
            // overloads catch and log this.
            Type[] allTypesFound = assembly.GetTypes();
            foreach (Type type in allTypesFound)
            {
                RegisterType(type);
            }
        }

        /// <summary>
        /// Scans an external assembly, if it exists.
        /// </summary>
        /// <param name="file">The DLL</param>
        public void RegisterTypes(FileInfo file)
        {
            Logger.Information("Loading types '" + baseTypes[0].Name + "' from " + file.FullName);
            try
            {
                if (file.Exists)
                {
                    // LoadFrom loads the assembly into the process, and it cannot be unloaded
                    // again here.
                    Assembly assembly = Assembly.LoadFrom(file.FullName);
                    if (assembly != null)
                    {
                        RegisterTypes(assembly);
                    }
                }
            }
            catch (Exception e)
            {
                // Load failures are logged and swallowed so that one bad library does not stop the
                // scan.
                Logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// Scans a directory for implementations of the given base type.
        /// </summary>
        /// <param name="directory">The <see cref="DirectoryInfo"/> representing the directory to scan.</param>
        public void RegisterTypes(DirectoryInfo directory)
        {
            Logger.Information("Loading types '" + baseTypes[0].Name + "' from " + directory.FullName);
            try
            {
                if (directory.Exists)
                {
                    FileInfo[] files = directory.GetFiles();
                    foreach (FileInfo file in files)
                    {
                        // The match is on the name's ending only, so "x.dll" matches regardless of
                        // case, and so does any name ending in "dll" without a dot.
                        if (file.FullName.EndsWith("dll", StringComparison.OrdinalIgnoreCase))
                        {
                            RegisterTypes(file);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Factory for classes implementing an interface or a defined base class.
    /// </summary>
    public class ObjectFactory<T> : ObjectFactoryBase
    {
        #region Constructor, Attributes etc.

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="assembly">Use this assembly to find all implementations for the base type.
        /// May be null when no assembly should be searched initially, e.g if the factory is used for
        /// dynamically loaded assemblies.</param>
        /// <param name="otherBaseTypes">Other optional base types that the final class must implement</param>
        public ObjectFactory(Assembly assembly, params Type[] otherBaseTypes)
            : base(assembly, typeof(T), otherBaseTypes)
        {
        }

        #endregion Constructor, Attributes etc.

        /// <summary>
        /// Create instances for a (registered) class, if desired by the class.
        /// </summary>
        /// <returns></returns>
        public List<T> CreateInstances()
        {
            return CreateInstances(null);
        }

        /// <summary>
        /// Create instances for a (registered) class, if desired by the class.
        /// </summary>
        /// <param name="acceptArgs"></param>
        /// <returns></returns>
        public List<T> CreateInstances(Object[] acceptArgs)
        {
            return CreateInstances(acceptArgs, null);
        }

        /// <summary>
        /// Create instances for a (registered) class, if desired by the class.
        /// </summary>
        /// <param name="acceptArgs"></param>
        /// <param name="constructorArgs"></param>
        /// <returns></returns>
        public List<T> CreateInstances(Object[] acceptArgs, Object[] constructorArgs)
        {
            return CreateInstances(acceptArgs, constructorArgs, false);
        }

        /// <summary>
        /// stopAfterFirst ends the scan once one instance has been accepted; the public overloads
        /// always pass false.
        /// </summary>
        private List<T> CreateInstances(Object[] acceptArgs, Object[] constructorArgs, bool stopAfterFirst)
        {
            List<T> instances = new List<T>();

            foreach (Type type in RegisteredTypes)
            {
                try
                {
                    // A null constructorArgs selects the zero-arg constructor; other arguments
                    // need a matching public constructor or the type is logged and skipped.
                    T o = (T)Activator.CreateInstance(type, constructorArgs);
                    if (o != null)
                    {
                        // With no acceptArgs every created instance is kept; otherwise each one
                        // must implement ITypeProperties and accept the arguments.
                        if (acceptArgs == null)
                        {
                            instances.Add(o);
                        }
                        else
                        {
                            ITypeProperties obj = o as ITypeProperties;
                            if (obj != null)
                            {
                                if (obj.Accepts(acceptArgs))
                                {
                                    instances.Add(o);
                                }
                            }
                            else
                            {
                                Logger.Error("Class " + o.GetType() + " doesn't implement ITypeProperties");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure in one type is logged and does not stop the creation of the
                    // others.
                    Logger.Error(e.ToString());
                }
                if (stopAfterFirst && instances.Count > 0)
                {
                    break;
                }
            }
            return instances;
        }


        /// <summary>
        /// Log all the registered types to the Profile log
        /// </summary>
        public void LogRegisteredTypes()
        {
            LoggerEntry entry = Logger.CreateEntry("Registered implementations of '" + typeof(T).Name + "'");
            foreach (Type type in RegisteredTypes)
            {
                entry.AppendLine(type.Name);
            }
            // Closing the entry writes it as one block to the log.
            entry.Close();
        }
    }
}
