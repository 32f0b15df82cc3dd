/*
 * Resource settings for the Modeling resource type. It supplies the default supported version and
 * the version-specific lookup of the installation directory, executable and internal version used
 * by the base class when searching for an executable. It can also tell from the executable path
 * whether a 64-bit build was found.
 */
using System;
using System.Collections.Generic;
using System.IO;

using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone.Modeling
{
	[Serializable]
	public class ModelingResourceConfiguration : ResourceConfiguration
	{
		public static readonly string RESOURCE_TYPE = "Modeling";
		

		#region construction
		/// <summary>
		/// Registers under the Modeling resource type key with the base class defaults.
		/// </summary>
		public ModelingResourceConfiguration () : base (RESOURCE_TYPE)
		{
		}
		#endregion
		
		#region virtual protected members
		/// <summary>
		/// Only version 19.0 is searched when no explicit executable is configured.
		/// </summary>
		protected override List<string> DefaultSupportedVersions
		{
			get { return Lists.Create(V19_0); }
		}

		protected override string GetInternalVersion(string productVersion)
		{
			return ModelingUtilities.GetInternalVersion(productVersion);
		}
		
		/// <summary>
		/// Returns null when the installation directory for that version is not found, so the base
		/// search moves on to the next version.
		/// </summary>
		protected override FileInfo GetExecutable(string productVersion)
		{
			DirectoryInfo dirInfo = ModelingUtilities.GetInstallationDirectory(productVersion);
			if (dirInfo == null)
				return null;
			
			return ModelingUtilities.GetExecutable(dirInfo);
		}

		#endregion



		/// <summary>
		/// Reading ExecutableInfo may trigger the executable search. The result depends only on
		/// whether the full path contains "binx64"; Contains compares case-sensitively, so "BinX64"
		/// gives false.
		/// </summary>
		public bool Is64Bit()
		{
			if (this.ExecutableInfo == null)
				return false;
			
			string exe = this.ExecutableInfo.Executable.FullName;
			return exe.Contains("binx64");
		}
	}

}
