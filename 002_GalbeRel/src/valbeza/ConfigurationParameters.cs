/*
 * Turns command-line arguments into three settings: check-only, silent and desktop heap size. The
 * heap size defaults to the recommended value. Options are matched ignoring case, and -h consumes
 * the argument after it. Any other argument throws an ApplicationException carrying usage text,
 * which Main turns into an error exit code.
 */
using System;

using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Win32;

namespace valbeza
{
    class ConfigurationParameters
    {
        private static readonly String CHECK_OPTION = "-c";
        private static readonly String SILENT_OPTION = "-s";
        private static readonly String HEAP_SIZE_OPTION = "-h";
        private int heapSize = DesktopHeapManager.RECOMMENDED_DESKTOP_HEAP_VALUE;
        private bool checkOnly = false;
        private bool silent = false;

        internal ConfigurationParameters() :
            this(new String[] { })
        {
        }

        internal ConfigurationParameters(String[] args)
        {
            ParseOptions(args);
        }

        public int HeapSize
        {
            get { return heapSize; }
            set { heapSize = value; }
        }

        public bool Silent
        {
            get { return silent; }
            set { silent = value; }
        }

        public bool CheckOnly
        {
            get { return checkOnly; }
            set { checkOnly = value; }
        }

        static private String ParseString(String s)
        {
            // Strips every double quote, so "\"4096\"" is read as 4096.
            return s.Replace("\"", "");
        }

        static private int ParseInt(String s)
        {
            return int.Parse(ParseString(s));
        }

        static private bool ParseBool(String s)
        {
            return bool.Parse(ParseString(s));
        }

        private bool ParseOptions(String[] options)
        {
            // For example, { "-S", "-h", "3072" } sets silent and a heap size of 3072, and leaves
            // checkOnly false. An empty array keeps all defaults.
            for (int i = 0; i < options.Length; i++)
            {
                String option = options[i];
                if (Strings.EqualsIgnoreCase(option, CHECK_OPTION))
                {
                    checkOnly = true;
                }
                else if (Strings.EqualsIgnoreCase(option, SILENT_OPTION))
                {
                    silent = true;
                }
                else if (Strings.EqualsIgnoreCase(option, HEAP_SIZE_OPTION))
                {
                    // The index is advanced here, so the value is not read again as an option. A
                    // non-numeric value makes int.Parse throw.
                    heapSize = ParseInt(options[++i]);
                }
                else
                {
                    throw new System.ApplicationException("Usage : DesktopHeapConfigurator.exe [-s] [-h <heap size>]");
                }
            }
            return true;
        }

    }
}
