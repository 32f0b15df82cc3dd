using System;
using Microsoft.Win32;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Win32
{
    /// <summary>
    /// Utility class used to manage the desktop heap size on Win32.
    /// </summary>
    public class DesktopHeapManager
    {
        /// <summary>
        /// The registry key associated with the desktop heap.
        /// </summary>
        public static readonly string REGISTRY_KEY = @"SYSTEM\CurrentControlSet\Control\Session Manager\SubSystems\";

        /// <summary>
        /// The registry name containing the shared section information.
        /// </summary>
        public static readonly string SHARED_SECTION_KEY = @"SharedSection";

        /// <summary>
        /// The registry name containing the windows value.
        /// </summary>
        public static readonly string VALUE_KEY = @"Windows";

        /// <summary>
        /// Recommended size in KB for the third SharedSection value; LogState checks CurrentValue
        /// against it.
        /// </summary>
        public static readonly int RECOMMENDED_DESKTOP_HEAP_VALUE = 1024;

        /// <summary>
        /// Sentinel returned when the registry value is missing or can't be parsed; Check treats it
        /// as insufficient.
        /// </summary>
        public static readonly int UNKNOWN_VALUE = -1;

        private int currentValue;

        /// Constructors

        private DesktopHeapManager()
        {
            // The value is read once, at construction. A later Reconfigure doesn't update it, and
            // the registry change only takes effect after a reboot anyway.
            currentValue = ReadDesktopHeapValue();
        }

        /// Public APIs

        public static DesktopHeapManager CreateInstance()
        {
            return new DesktopHeapManager();
        }

        /// <summary>
        /// Gets the value in KB of the desktop heap.
        /// </summary>
        /// <value>The value in KB.</value>
        public int CurrentValue
        {
            get { return currentValue; }
        }

        /// <summary>
        /// Checks the current desktop heap size is at least the desired size.
        /// </summary>
        /// <param name="desiredValue">The desired value in KB to check against.</param>
        /// <returns><c>true</c> if the current physical desktop heap is at least as large as the desired value.</returns>
        public bool Check(int desiredValue)
        {
            // handle unknown case
            if (currentValue == UNKNOWN_VALUE)
                return false;

            // Equal values count as sufficient.
            if (currentValue < desiredValue)
                return false;

            return true;
         }

        /// <summary>
        /// Sets the desktop heap size to the desired size.
        /// </summary>
        /// <param name="desiredValue">The desired value in KB to reconfigure the desktop heap to.</param>
        /// <remarks>The configuration change won't take effect until the next reboot of the system.</remarks>
        public bool Reconfigure(int desiredValue)
        {
            Logger.Information("Trying to reconfigure desktop heap to " + desiredValue);

            // Read
            string oldEntry = GetRegistryEntry();
            if (oldEntry == null)
                return false;

            // Get Shared Section entry
            string oldSharedSectionEntry = GetSharedSectionEntry(oldEntry);
            if (oldSharedSectionEntry == null)
                return false;

            // Modify value
            string newSharedSectionEntry = BuildModifiedSharedSectionEntry(oldSharedSectionEntry, desiredValue);
            if (newSharedSectionEntry == null)
                return false;

            // Rebuild registry entry
            string newEntry = oldEntry.Replace(oldSharedSectionEntry, newSharedSectionEntry);
            if (newEntry == null)
                return false;

            // Store it back in the registry.
            SetRegistryEntry(newEntry);

            // Log the results
            LogRegistryChange(oldEntry, newEntry);

            return true;
        }

        /// <summary>
        /// Writes the current desktop heap state to the log.
        /// </summary>
        public void LogState()
        {
            if (currentValue == UNKNOWN_VALUE)
            {
                Logger.Warning("Couldn't determine value of Desktop Heap");
                return;
            }

            string prefix = "Desktop Heap Check :";

            if (Check(RECOMMENDED_DESKTOP_HEAP_VALUE))
                Logger.Information(prefix + " size sufficient (" + currentValue + "K)");
            else
                Logger.Warning(prefix + " currentValue (" + currentValue + "K) smaller than recommended value of " + RECOMMENDED_DESKTOP_HEAP_VALUE + "K");
        }

        /// <summary>
        /// Gets the registry entry controlling the desktop heap settings.
        /// </summary>
        /// <returns>The found registry entry</returns>
        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/ms684977.aspx"/>
        /// Format: "C:\\cgserver.exe" ServerDll=basesrv,1 ServerDll=winsrv:UserServerDllInitialization,3 SharedSection=1024,3072,n Windows=On ...
        public static string GetRegistryEntry()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_KEY);
            if (key == null)
            {
                Logger.Warning("Couldn't find registry entry HKLM\\" + REGISTRY_KEY);
                return null;
            }

           string s = key.GetValue(VALUE_KEY) as string;
            if (s == null)
            {
                Logger.Warning("Couldn't find value '" + VALUE_KEY + "' under registry entry HKLM\\" + REGISTRY_KEY);
                return null;
            }

            return s;
        }

        /// <summary>
        /// Store the registry entry controlling the desktop heap settings.
        /// </summary>
        /// <param name="value">The stored value.</param>
        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/ms684977.aspx"/>
        /// Format: "C:\\cgserver.exe" ServerDll=basesrv,1 ServerDll=winsrv:UserServerDllInitialization,3 SharedSection=1024,3072,n Windows=On ...
        public static void SetRegistryEntry(string value)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_KEY, true);
            // OpenSubKey returns null when the key is missing, so this throws
            // NullReferenceException instead of returning false.
            key.SetValue(VALUE_KEY, value);
        }

        /// <summary>
        /// Gets the Shared Section registry entry.
        /// </summary>
        /// <param name="registryEntry">The Windows value</param>
        /// <returns>The located Shared Section entry found as little3heap,mediumheap,bigheap.</returns>
        private static string GetSharedSectionEntry(string registryEntry)
        {
            // Splits on single spaces only. The quoted executable path at the start of the value
            // is split too, but it doesn't start with the key name.
            string[] items = registryEntry.Split(' ');

            foreach (string item in items)
                if (item.StartsWith(SHARED_SECTION_KEY))
                    return item;

            Logger.Warning("Couldn't find property '" + SHARED_SECTION_KEY + "' under registry entry HKLM\\" + REGISTRY_KEY);
            return null;
        }

        private static string[] ReadHeapValues(string sharedSectionEntry)
        {
            // Example: "SharedSection=1024,3072,512" gives ["SharedSection", "1024,3072,512"].
            string[] items = sharedSectionEntry.Split('=');
            if (items.Length < 2)
            {
                Logger.Warning("Unexpected entry '" + sharedSectionEntry + "'");
                return null;
            }

            string itemsString = items[1];
            // "1024,3072,512" gives three values. "1024,3072" gives two, so callers must handle
            // both lengths.
            string[] itemStrings = itemsString.Split(',');

            // It is a normal situation for the last string to be empty (probably the comma is forcing an additional value)
            if (itemStrings.Length < 2)
            {
                Logger.Warning("Unexpected entry '" + sharedSectionEntry + "' - expecting at least two values");
                return null;
            }

            return itemStrings;
        }

        /// <summary>
        /// Gets the value of the BigHeap Shared Section from the registry.
        /// </summary>
        /// <returns>The desktop heap value</returns>
        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/ms684977.aspx"/>
        /// Format: "C:\\cgserver.exe" ServerDll=basesrv,1 ServerDll=winsrv:UserServerDllInitialization,3 SharedSection=1024,3072,n Windows=On ...
        private int ReadDesktopHeapValue()
        {
            try
            {
                string registry_entry = GetRegistryEntry();
                if (registry_entry == null)
                    return UNKNOWN_VALUE;

                string sharedSectionEntry = GetSharedSectionEntry(registry_entry);
                if (sharedSectionEntry == null)
                    return UNKNOWN_VALUE;

                string[] itemValues = ReadHeapValues(sharedSectionEntry);
                if (itemValues == null)
                    return UNKNOWN_VALUE;

                // It is a normal situation for the last string to be empty (probably the comma is forcing an additional value)
                string intString = itemValues.Length == 3 ? itemValues[2] : itemValues[1];
                // Throws on a non-numeric value such as an empty trailing item. The catch below
                // turns that into UNKNOWN_VALUE.
                return int.Parse(intString);
            }
            catch(Exception e)
            {
                Logger.Error(e.ToString());
            }

            return UNKNOWN_VALUE;
        }

        /// <summary>
        ///  Reconfigures the desktop heap by setting the shared memory to the passed value
        /// </summary>
        /// <param name="sharedSectionEntry">The existing shared memory settings</param>
        /// <param name="newValue">The new value for the biggest heap</param>
        /// <returns>The new value for the system registry</returns>
        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/ms684977.aspx"/>
        /// Format: "C:\\cgserver.exe" ServerDll=basesrv,1 ServerDll=winsrv:UserServerDllInitialization,3 SharedSection=1024,3072,n Windows=On ...
        private string BuildModifiedSharedSectionEntry(string sharedSectionEntry, int newValue)
        {
            string[] itemValues = ReadHeapValues(sharedSectionEntry);
            if (itemValues == null)
                return null;

            // Three values are specified - assume it's the biggest one.
            return SHARED_SECTION_KEY + "=" + itemValues[0] + "," + itemValues[1] + "," + newValue.ToString();
        }

        /// <summary>
        /// Logs a modification to the registry.
        /// </summary>
        /// <param name="oldValue">The old registry value.</param>
        /// <param name="newValue">The new registry value.</param>
        private static void LogRegistryChange(string oldValue, string newValue)
        {
            LoggerEntry entry = Logger.CreateEntry("Desktop Heap Reconfiguration");

            entry.AppendLine("Modified registry entry : HKLM\\" + REGISTRY_KEY);
            entry.AppendLine("Old value : " + oldValue);
            entry.AppendLine("New value : " + newValue);

            entry.Close();
        }
    }
}
