using System;
using System.Collections.Generic ;
using System.IO ;
using GalbeRel.AutomationCore.Utilities ;
using FileUtilities = GalbeRel.AutomationCore.Utilities.FileUtilities ;

namespace GalbeRel.JobServer.Standalone.Drafting
{
    /// <summary>
    /// Significant resource configuration for the drafting framework.
    /// </summary>
    [Serializable]
    public class DraftingResourceConfiguration : ResourceConfiguration
    {
        public static readonly String RESOURCE_TYPE = "Drafting" ;
        /// <summary>
        /// Both flags default to false and are kept with the serialized configuration.
        /// </summary>
        private bool creoLookAndFeel;
        private bool useHeadless;

        public DraftingResourceConfiguration() : base(RESOURCE_TYPE) 
        {
            // Empty
        }

        /// <summary>
        /// Controls whether Drafting should be started with creoLookAndFeel flag.
        /// </summary>
        public bool CreoLookAndFeel
        {
            get { return this.creoLookAndFeel; }
            set { this.creoLookAndFeel = value; }
        }

        /// <summary>
        /// Controls whether Drafting should be started with headless flag.
        /// </summary>
        public bool UseHeadless
        {
            get { return this.useHeadless; }
            set { this.useHeadless = value; }
        }

        protected override List<string> DefaultSupportedVersions
        {
            // Only V20_7 is supported by default.
            get { return Lists.Create(V20_7); }
        }

        protected override string GetInternalVersion(string productVersion)
        {
            return DraftingUtilities.GetInternalVersion(productVersion);
        }
        
        protected override FileInfo GetExecutable(string productVersion)
        {
            // A null result from GetExecutable tells the caller this version is not installed.
            DirectoryInfo installationDirectory = DraftingUtilities.GetInstallationDirectory(productVersion);
            if (installationDirectory == null)
            {
                return null;
            }

            DirectoryInfo executableDirectory = installationDirectory;
            // The look-and-feel flag switches to the fluent_ui subdirectory, which must hold its
            // own me10f.exe, otherwise null is returned.
            if (this.CreoLookAndFeel)
            {
                // Drafting supports the new Creo look and feel if an alternative executable is run.
                executableDirectory = FileUtilities.DirectoryInfo(executableDirectory, "fluent_ui");
            }

            FileInfo executable = FileUtilities.FileInfo(executableDirectory, "me10f.exe");
            if (!executable.Exists)
            {
                return null;
            }

            return executable;
        }
    }
}
