/*
 * Settings for an external resource program, keyed by resource type: supported versions, instance
 * limit, command line, working directory, customization file and environment variables. The
 * executable is found lazily, preferring the configured path and otherwise trying each supported
 * version in turn through virtual hooks that subclasses override. Results are cached under a lock
 * on the instance. SupportedVersions stays null until InitializeDefaults, Update or
 * deserialization sets it, and the version search finds nothing while it is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone
{

	[Serializable]
	public class ResourceConfiguration : AbstractKeyedConfiguration
	{
		public static readonly string V17_0 = "17.0";
		public static readonly string V18_0 = "18.0";
		public static readonly string V18_1 = "18.1";
		public static readonly string V19_0 = "19.0";

		/// <summary>
		/// Null after construction; filled by InitializeDefaults, Update or the serializer.
		/// </summary>
		private List<string> supportedVersions;
		private int maxNumberConcurrentInstances;
		private string executable;
		private string arguments;
		private string workingDirectory;
		private string customizationFile;
		private EnvironmentVariables environmentVariables;
		private bool verbose;
		
		/// <summary>
		/// Cached lookup results; they are not serialized values and are built on first access.
		/// </summary>
		private ExecutableInfo executableInfo;
		private FileInfo customizationFileInfo;



		#region construction
		public ResourceConfiguration () : this (null)
		{
		}
		
		public ResourceConfiguration(string resourceType) : this(resourceType, 1)
		{
		}

		/// <summary>
		/// Defaults: verbose output on and an empty set of environment variables. The type becomes
		/// the base key that ResourceType reads and writes.
		/// </summary>
		public ResourceConfiguration(string resourceType, int maxNumberConcurrentInstances) : base(resourceType)
		{
			this.maxNumberConcurrentInstances = maxNumberConcurrentInstances;
			this.environmentVariables = new EnvironmentVariables();
			this.verbose = true;
		}
		#endregion
		
		
		
		#region virtual protected methods
		/// <summary>
		/// Subclasses override this; the base returns null, so a plain ResourceConfiguration has no
		/// versions to search.
		/// </summary>
		protected virtual List<string> DefaultSupportedVersions
		{
			get { return null; }
		}
		#endregion


		#region public methods
		/// <summary>
		/// Replaces any existing list with the subclass defaults; call it on new configurations,
		/// since the constructors leave the list null.
		/// </summary>
		public void InitializeDefaults()
		{
			this.supportedVersions = DefaultSupportedVersions;
		}
		#endregion
		


		#region public properties
		public string ResourceType
		{
			get { return this.Key; }
			set { this.Key = value; }
		}
		
		[XmlArrayItem("Version")]
		public List<string> SupportedVersions
		{
			get { return this.supportedVersions; }
			set { this.supportedVersions = value; }
		}
		
		public int MaxNumberConcurrentInstances
		{
			get { return this.maxNumberConcurrentInstances; }
			set { this.maxNumberConcurrentInstances = value; }
		}
		
		public string Executable
		{
			get { return this.executable; }
			set { this.executable = value; }
		}
		
		public string Arguments
		{
			get { return this.arguments; }
			set { this.arguments = value; }
		}
		
		public string CustomizationFile
		{
			get { return this.customizationFile; }
			set { this.customizationFile = value; }
		}
		
		public string WorkingDirectory
		{
			get { return this.workingDirectory; }
			set { this.workingDirectory = value; }
		}
		
		[XmlArrayItem("Variable")]
		public EnvironmentVariables EnvironmentVariables
		{
			get { return this.environmentVariables; }
			set { this.environmentVariables  = value; }
		}
		
		public bool Verbose
		{
			get { return this.verbose; }
			set { this.verbose = value; }
		}
		
		/// <summary>
		/// When upgrading from a known version, supported versions are reset to the defaults if
		/// they differ, discarding a user-edited list. A null fromVersion changes nothing and
		/// returns false.
		/// </summary>
		public override bool Update(Version fromVersion)
		{
			bool updated = false;
			
			if (fromVersion != null)
			{
				List<string> version = this.DefaultSupportedVersions;
				if (!Lists.Equals(this.supportedVersions, version))
				{
					this.supportedVersions = version;
					updated = true;
				}
			}
			
			return updated;
		}

		public DirectoryInfo WorkingDirectoryInfo
		{
			get { return FileUtilities.DirectoryInfo(this.workingDirectory); }
		}
		
        /// <summary>
        /// Order: the configured path wins when the file exists, and then ProductVersion and
        /// InternalVersion are null. A missing configured file logs a warning and falls back to the
        /// version search. Any exception is logged and gives null.
        /// </summary>
        private ExecutableInfo CreateExecutableInfo()
        {
            try
            {
                FileInfo executable = FileUtilities.FileInfo(this.executable);
                
                if (executable != null)
                {
                    if (executable.Exists)
                        return new ExecutableInfo(executable);
					
					Logger.Warning("Configured executable '" + executable.FullName + "' doesn't exist");
                }
                
                return this.GetExecutableInfo();
            }
            catch (Exception e)
            {
				Logger.Error("" + e);
				return null;
            }
        }
        
        /// <summary>
        /// A null result is not cached, so every later read repeats the lookup until an executable
        /// is found; a found result is kept even if the file later disappears.
        /// </summary>
        public ExecutableInfo ExecutableInfo
        {
            get
            {
                lock (this)
                {
					if (this.executableInfo == null)
					{
						this.executableInfo = this.CreateExecutableInfo();
					}
					
					return this.executableInfo;
                }
            }
        }
		
		/// <summary>
		/// Null both when no executable was found and when the configured path was used, since that
		/// path carries no version.
		/// </summary>
		public string UsedVersion
		{
			get
			{
				ExecutableInfo executableInfo = this.ExecutableInfo;
				return executableInfo == null ? null : executableInfo.ProductVersion;
			}
		}
        
        /// <summary>
        /// Cached like ExecutableInfo: a null result from FileUtilities is retried on the next
        /// read.
        /// </summary>
        public FileInfo CustomizationFileInfo
        {
           get
            {
                lock (this)
                {
                    if (this.customizationFileInfo == null)
                    {
						this.customizationFileInfo = FileUtilities.FileInfo(this.customizationFile);
                    }
					
					return this.customizationFileInfo;
                }
            }
        }
        
		
		/// <summary>
		/// Hook for subclasses; a null result is logged as a warning but does not stop the
		/// executable from being used.
		/// </summary>
		protected virtual string GetInternalVersion(string productVersion)
		{
			return null;
		}
		
		
		protected virtual FileInfo GetExecutable(string version)
		{
			return null;
		}
		
		
		/// <summary>
		/// Versions are tried in list order and the first existing executable wins. For example,
		/// with versions "18.1" then "19.0" and only the 19.0 file present, "18.1" logs a
		/// missing-file warning and "19.0" is returned. Versions whose hook returns null are
		/// skipped silently.
		/// </summary>
		private ExecutableInfo GetExecutableInfo()
		{
			if (this.supportedVersions != null)
			{
				foreach (string productVersion in this.supportedVersions)
				{
					FileInfo executable = this.GetExecutable(productVersion);
					if (executable != null)
					{
						if (executable.Exists)
						{
							string internalVersion = this.GetInternalVersion(productVersion);
							if (internalVersion == null)
							{
								Logger.Warning("Couldn't determine internal version for " + this.ResourceType + " - " + productVersion);
							}
							return new ExecutableInfo(executable, productVersion, internalVersion);
						}	
						
						Logger.Warning("Executable '" + executable.FullName + "' doesn't exist");
					}
				}
			}
			
			return null;
        }

		/// <summary>
		/// Rechecks the disk through IsValid, since the cached info may point to a file that no
		/// longer exists.
		/// </summary>
		public virtual bool IsResourceAvailable()
		{
			ExecutableInfo info = this.ExecutableInfo;
			return info == null ? false : info.IsValid();
		}
		#endregion
	}

}
