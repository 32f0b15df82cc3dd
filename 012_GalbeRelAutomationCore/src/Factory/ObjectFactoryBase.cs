/*
 * Keeps a registry of concrete types that are assignable to every configured base type and have a
 * public parameterless constructor. The constructor records the base types and optionally scans
 * one assembly. The RegisterTypes overloads widen the scan from an assembly to one DLL file to
 * every DLL in a directory, each level passing down to RegisterType. Subclasses read the result
 * through RegisteredTypes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Factory
{
    public class ObjectFactoryBase
    {
        private static Type typePropertiesType = typeof(ITypeProperties);

        private List<Type> baseTypes = new List<Type>();
        /// <summary>
        /// AddType checks and adds under a lock on this list, so concurrent registrations add a
        /// type once; a repeat only logs a warning.
        /// </summary>
        private List<Type> registeredTypes = new List<Type>();

        public ObjectFactoryBase(Assembly assembly, Type baseType, params Type[] otherBaseTypes)
        {
            baseTypes.Add(baseType);
            if (otherBaseTypes != null)
            {
                foreach (Type type in otherBaseTypes)
                {
                    baseTypes.Add(type);
                }
            }

            if (assembly != null)
            {
                RegisterTypes(assembly);
            }
        }

        protected List<Type> RegisteredTypes
        {
            get
            {
                return registeredTypes;
            }
        }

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
            lock (registeredTypes)
            {
                if (IsRegistered(type))
                {
                    Logger.Warning("Type '" + type.ToString() + "' already registered");
                    return false;
                }

                registeredTypes.Add(type);
                return true;
            }
        }

        /// <summary>
        /// A type must pass every base type, not just one. True means acceptable rather than added:
        /// a type with no parameterless constructor, or one already registered, still returns true.
        /// </summary>
        public bool RegisterType(Type type)
        {
            if (type.IsInterface || type.IsAbstract)
            {
                return false;
            }

            foreach (Type t in baseTypes)
            {
                if (t.IsAssignableFrom(type) == false)
                {
                    return false;
                }
            }

            // An empty type array finds only a public instance constructor taking no arguments.
            ConstructorInfo constructorInfo = type.GetConstructor(new Type[0]);
            if (constructorInfo != null)
            {
                AddType(type);
            }
            return true;
        }

        public void RegisterTypes(Assembly assembly)
        {
            // GetTypes can throw when some types fail to load; called from the constructor this
            // propagates, while the file overload catches and logs it.
            Type[] types = assembly.GetTypes();
            foreach (Type t in types)
            {
                RegisterType(t);
            }
        }

        public void RegisterTypes(FileInfo file)
        {
            // baseTypes[0] is the constructor's baseType, used here only for the log text.
            Logger.Information("Loading types '" + baseTypes[0].Name + "' from " + file.FullName);
            try
            {
                if (file.Exists)
                {
                    Assembly assembly = Assembly.LoadFrom(file.FullName);
                    if (assembly != null)
                    {
                        RegisterTypes(assembly);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
        }

        public void RegisterTypes(DirectoryInfo directory)
        {
            Logger.Information("Loading types '" + baseTypes[0].Name + "' from " + directory.FullName);
            try
            {
                if (directory.Exists)
                {
                    // GetFiles lists only the top level, so DLLs in subdirectories are not
                    // scanned; each file's own catch keeps one bad DLL from stopping the rest.
                    FileInfo[] files = directory.GetFiles();
                    foreach (FileInfo file in files)
                    {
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
    }
}
