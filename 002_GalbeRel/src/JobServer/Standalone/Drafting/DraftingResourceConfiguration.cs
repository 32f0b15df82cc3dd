/*
 * Describes the Drafting resource: which versions it supports, how a product version maps to an
 * internal version, and where the executable lives. GetExecutable finds the installation directory
 * for a version and descends into fluent_ui when CreoLookAndFeel is set. It returns me10f.exe only
 * if that file exists, and null otherwise.
 */
using System;
using System.IO;
using System.Collections.Generic;

using GalbeRel.JobServer;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone.Drafting
{

	[Serializable]
	public class DraftingResourceConfiguration : ResourceConfiguration
	{
		public static readonly string RESOURCE_TYPE = "Drafting";

		public DraftingResourceConfiguration() : base(RESOURCE_TYPE)
		{
		}

		protected override List<string> DefaultSupportedVersions
		{
			get 
			{ 
				// The default list holds a single version, V19_0.
				return Lists.Create<string>(V19_0);
			}
		}

		protected override string GetInternalVersion(string productVersion)
		{
			return DraftingUtilities.GetInternalVersion(productVersion);
		}

		protected override FileInfo GetExecutable(string productVersion)
		{
			DirectoryInfo installationDirectory = DraftingUtilities.GetInstallationDirectory(productVersion);
			// A version with no known installation gives null, the same as a missing executable.
			if (installationDirectory == null) return null;

			DirectoryInfo me10Directory = installationDirectory;
			if (CreoLookAndFeel)
			{
				// With CreoLookAndFeel set, the executable is looked up in the fluent_ui subfolder
				// instead of the installation root.
				me10Directory = FileUtilities.DirectoryInfo(me10Directory, "fluent_ui");
			}
			FileInfo executableFile = FileUtilities.FileInfo(me10Directory, "me10f.exe");

			if (!executableFile.Exists)
			{
				return null;
			}
			return executableFile;
		}

		public bool CreoLookAndFeel
		{
			get { return creoLookAndFeel; }
			set { creoLookAndFeel = value; }
		}
		
		public bool UseHeadless
		{
			get { return useHeadless; }
			set { useHeadless = value; }
		}		

		// Private data
		private bool				creoLookAndFeel;
		private bool				useHeadless;
	}
}	
