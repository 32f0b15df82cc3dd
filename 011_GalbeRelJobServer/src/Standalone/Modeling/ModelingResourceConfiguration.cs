/*
 * Configures the "Modeling" resource type. It defaults to supported version V20_7, looks up the
 * internal version, installation directory and executable through ModelingUtilities, and decides
 * 64-bit from the resolved executable path.
 */
using System;
using System.Collections.Generic ;
using System.IO ;
using GalbeRel.AutomationCore.Utilities ;
using FileUtilities = GalbeRel.AutomationCore.Utilities.FileUtilities ;

namespace GalbeRel.JobServer.Standalone.Modeling
{
    /// <summary>
    /// Significant resource configuration for the modeling framework.
    /// </summary>
    [Serializable]
    public class ModelingResourceConfiguration : ResourceConfiguration
    {
        public static readonly String RESOURCE_TYPE = "Modeling";

        public ModelingResourceConfiguration() : base(RESOURCE_TYPE)
        {
            // Empty
        }

        protected override List<string> DefaultSupportedVersions
        {
            get { return Lists.Create(V20_7); }
        }

        protected override string GetInternalVersion(string productVersion)
        {
            return ModelingUtilities.GetInternalVersion(productVersion);
        }
        
        protected override FileInfo GetExecutable(string productVersion)
        {
            DirectoryInfo installation = ModelingUtilities.GetInstallationDirectory(productVersion);
            if (installation == null)
            {
                // A version with no installation directory yields a null executable rather than an
                // exception.
                return null;
            }

            return ModelingUtilities.GetExecutable(installation);
        }

        /// <summary>
        /// Returns true if Modeling executable is a 64 bit executable
        /// </summary>
        public bool Is64Bit()
        {
            if (this.ExecutableInfo == null)
            {
                return false ;
            }

            string fullExecutableName = this.ExecutableInfo.Executable.FullName ;
            // The decision rests on the path alone, case-sensitively. A path containing a "binx64"
            // folder counts as 64 bit and any other path does not, and a missing ExecutableInfo
            // gives false.
            return fullExecutableName.Contains("binx64");
        }
    }
}
