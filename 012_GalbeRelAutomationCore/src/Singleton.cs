/*
 * Provides one lazily created instance per type argument, guarded by a per-type lock. GetInstance
 * constructs the instance on first use and runs Initialize when it is IInitializable, both inside
 * the lock, so other callers wait until initialization ends. ClearInstance disposes an IDisposable
 * instance and resets it, so the next GetInstance builds a fresh one.
 */
using System;

namespace GalbeRel.AutomationCore
{
    public class Singleton<T>
        where T : new()
    {
        private static T instance = default(T);
        private static object syncObject = new Object();

        public static T GetInstance()
        {
            lock (syncObject)
            {
                if (instance == null)
                {
                    instance = (default(T) == null) ? new T() : default(T);
                    if (instance is IInitializable)
                    {
                        ((IInitializable)instance).Initialize();
                    }
                }
            }
            return instance;
        }

        public static void ClearInstance()
        {
            lock (syncObject)
            {
                if (instance != null)
                {
                    if (instance is IDisposable)
                    {
                        ((IDisposable)instance).Dispose();
                    }
                    instance = default(T);
                }
            }
        }
    }
}
