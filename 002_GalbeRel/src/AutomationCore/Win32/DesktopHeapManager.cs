using System;

using GalbeRel.AutomationCore.Logging;
using Microsoft.Win32;

namespace GalbeRel.AutomationCore.Win32 {
    public class DesktopHeapManager {
        public static readonly string REGISTRY_KEY               = "SYSTEM\\CurrentControlSet\\Control\\Session Manager\\SubSystems\\";
        public static readonly string SHARED_SECTION_KEY    = "SharedSection";
        public static readonly string VALUE_KEY             = "Windows";
        /// <summary>
        /// Value in kilobytes, compared with the number read from the SharedSection entry.
        /// </summary>
        public static readonly int RECOMMENDED_DESKTOP_HEAP_VALUE = 1024;
        public static readonly int UNKNOWN_VALUE = -1;
        private int currentValue;

        private DesktopHeapManager() {
            // The value is read once at construction; after Reconfigure, CurrentValue still holds
            // the old number until a new instance is made.
            currentValue = ReadDesktopHeapValue();
        }

        //
        // Public methods
        //

        public static DesktopHeapManager CreateInstance() {
            return new DesktopHeapManager();
        }

        //
        // Public properties
        //        
        public int CurrentValue {
            get {
                return currentValue;
            }
        }

        /// <summary>
        /// Verifies whether the Desktop Heap size is big enough        
        /// </summary>        
        /// <returns>'true' if size is bigger than or equal to desiredValue, 'false' otherwise</returns>
        public bool Check(int desiredValue) {
            // An unreadable value never passes the check.
            if (UNKNOWN_VALUE == currentValue) {
                return false;
            }

            if (currentValue < desiredValue) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tries to reconfigure the Desktop Heap size        
        /// </summary>
        /// <param name="desiredValue">
        /// The new value of Desktop Heap in KiloBytes
        /// </param>
        /// <returns>
        /// True for success, False on failure
        /// </returns>
        public bool Reconfigure(int desiredValue) {
            Logger.Information("Trying to reconfigure desktop heap to " + desiredValue);

            string registryEntry = GetRegistryEntry();
            if (null == registryEntry) {
                return false;
            }
            string sharedSectionEntry = GetSharedSectionEntry(registryEntry);
            if (null == sharedSectionEntry) {
                return false;
            }

            string newSharedSectionEntry = BuildModifiedSharedSectionEntry(sharedSectionEntry, desiredValue);
            if (null == newSharedSectionEntry) {
                return false;
            }

            // Only the SharedSection token is replaced; all other parts of the value stay as they
            // were.
            string newRegistryEntry = registryEntry.Replace(sharedSectionEntry, newSharedSectionEntry);
            if (null == newRegistryEntry) {
                return false;
            }

            // Returns true once the new value has been written to the registry.
            SetRegistryEntry(newRegistryEntry);
            LogRegistryChange(registryEntry, newRegistryEntry);

            return true;
        }

        public void LogState()
        {
          if (UNKNOWN_VALUE == currentValue)
          {
            // Value irretrievable
            Logger.Warning("Couldn't determine value of Desktop Heap");
          }
          else
          {
            string prefix = "Desktop Heap Check :";
            if (Check(RECOMMENDED_DESKTOP_HEAP_VALUE))
            {
              Logger.Information(prefix + " size sufficient (" + currentValue + "K)");
            }
            else
            {
              Logger.Warning(prefix + " currentValue (" + currentValue + "K) smaller than recommended value of " + RECOMMENDED_DESKTOP_HEAP_VALUE + "K");
            }
          }
        }

        //
        // Registry access and helper methods
        //
        
        /// <summary>
        /// Returns the the Desktop Heap registry entry (without key) or null
        /// </summary>        
        public static string GetRegistryEntry() {
            RegistryKey subKey = Registry.LocalMachine.OpenSubKey(REGISTRY_KEY);
            if (null == subKey) {
                Logger.Warning("Couldn't find registry entry HKLM\\" + REGISTRY_KEY);
                return null;
            }
            string result = subKey.GetValue(VALUE_KEY) as string;
            if (null == result) {
                Logger.Warning("Couldn't find value '" + VALUE_KEY + "' under registry entry HKLM\\" + REGISTRY_KEY);
                return null;
            }
            return result;
        }

        /// <summary>
        /// Attempts to write the Desktop Heap registry entry 
        /// </summary>
        public static void SetRegistryEntry(string value) {
            // Opening for write needs rights on HKLM; a missing key gives a null subKey.
            RegistryKey subKey = Registry.LocalMachine.OpenSubKey(REGISTRY_KEY, true);
            subKey.SetValue(VALUE_KEY, value);
        }

        /// <summary>
        /// Reads the SharedSection entry (without key) from the Desktop Heap registry entry (without key) or null
        /// </summary>        
        private static string GetSharedSectionEntry(string registryEntry) {
            // Tokens are separated by single spaces and the first token starting with
            // "SharedSection" is used.
            string[] splitEntry = registryEntry.Split(new char[] { ' ' });
            foreach (string val in splitEntry) {
                if (val.StartsWith(SHARED_SECTION_KEY)) {
                    return val;
                }            
            }
            Logger.Warning("Couldn't find property '" + SHARED_SECTION_KEY + "' under registry entry HKLM\\" + REGISTRY_KEY);
            return null;
        }

        /// <summary>
        /// Reads the heap values from the SharedSection entry or null
        /// Returns at least two items - the third is optional
        /// </summary>        
        private static string[] ReadHeapValues(string sharedSectionEntry) {
            // For example "SharedSection=1024,3072,512" gives the values "1024", "3072" and "512".
            string[] keyValue = sharedSectionEntry.Split(new char[] { '=' });
            if (keyValue.Length < 2) {
                Logger.Warning("Unexpected entry '" + sharedSectionEntry + "'");
                return null;
            }

            string strVal = keyValue[1];
            string[] values = strVal.Split(new char[] { ',' });
            if (values.Length < 2) {
                Logger.Warning("Unexpected entry '" + sharedSectionEntry + "' - expecting at least two values");
                return null;
            }

            return values;
        }

        /// <summary>
        /// Reads the third value (or the second if there is no third) of the SharedSection entry or UNKNOWN_VALUE upon failure
        /// </summary>
        private int ReadDesktopHeapValue() {
            int result = UNKNOWN_VALUE;
            try {
                string registryEntry = GetRegistryEntry();
                if (null == registryEntry) {
                    return UNKNOWN_VALUE;
                }

                string sharedSectionEntry = GetSharedSectionEntry(registryEntry);
                if (null == sharedSectionEntry) {
                    return UNKNOWN_VALUE;
                }

                string[] values = ReadHeapValues(sharedSectionEntry);
                if (null == values) {
                    return UNKNOWN_VALUE;
                }

                // With three values the third is used, otherwise the second; for "1024,3072,512"
                // the result is 512.
                string heapEntry = (3 == values.Length) ? values[2] : values[1];

                // Text that is not a number throws; the exception is logged and UNKNOWN_VALUE is
                // returned.
                result = int.Parse(heapEntry);
                return result;
            } catch (Exception e) {
                Logger.Error(e.ToString());
            }
            return UNKNOWN_VALUE;
        }

        /// <summary>
        /// Builds a new shared section entry or returns null on error
        /// </summary>        
        private string BuildModifiedSharedSectionEntry(string sharedSectionEntry, int newValue) {
            string[] values = ReadHeapValues(sharedSectionEntry);
            if (null == values) {
                return null;
            }

            // Always writes three values: "SharedSection=1024,3072" with 768 becomes
            // "SharedSection=1024,3072,768", and a fourth value would be dropped.
            return SHARED_SECTION_KEY + "=" + values[0] + "," + values[1] + "," + newValue;
        }

        private static void LogRegistryChange(string oldValue, string newValue) {
            LoggerEntry entry = Logger.CreateEntry("Desktop Heap Reconfiguration");
            entry.AppendLine("Modified registry entry : HKLM\\" + REGISTRY_KEY);
            entry.AppendLine("Old value : " + oldValue);
            entry.AppendLine("New value : " + newValue);
            entry.Close();
        }
    }
}
