using System;
using System.Collections.Generic;
using System.IO;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Persistence
{
	/// <summary>
	/// Used to combine, parse and compare versioned file names.
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 	Files that store some state can easily become versioned when
	/// 	they contain different information. Having the version be
	/// 	part of the filename makes it intuitively obvious what data
	/// 	the file contains. In addition, an older version of the application
	/// 	might still be able to work with the file, depending on the format.
	/// 	</para>
	/// 	<para>
	/// 	To avoid having to write all the logic to combine filenames and
	/// 	versions several times this class can be used.
	/// 	</para>
	/// 	<para>
	/// 	Once it's given a basename (i.e. no extensions and no versions) 
	/// 	and it can combine the Filename and locate the file. It also
	/// 	supports finding the latest version of the file if an exact match
	/// 	isn't found.
	/// 	</para>
	/// </remarks>
	public class VersionedFile
	{
		private DirectoryInfo directory;
		private string basename;
		private string extension;
		private Version version;

		/// Constructors

		private VersionedFile(DirectoryInfo directory, string basename, string extension, Version version)
		{
			this.directory = directory;
			this.basename = basename;
			this.extension = extension;
			this.version = version;
		}

		public static VersionedFile CreateInstance(DirectoryInfo directory, string basename, Version version)
		{
			// The extension is always "xml" for instances created this way.
			return new VersionedFile(directory, basename, "xml", version);
		}

		/// API 

		/// <summary>
		/// Returns the complete filename from the given elements, i.e.
		/// basename plus version plus extension.
		/// </summary>
		public string Filename
		{
			get 
			{ 
				if (version != null)
					return basename + "." + version.Major + "." + version.Minor + "." + extension;
				else
					return basename + "." + extension;
			}
		}

		public FileInfo FileInfo
		{
			get 
			{ 
				string filename = Filename;
				// Filename is never null, so this branch never returns.
				if (filename == null)
					return null;

				return FileUtilities.FileInfo(directory, filename);
			}
		}

		public bool Exists
		{
			get
			{
				FileInfo fileInfo = FileInfo;
				if (fileInfo == null)
					return false;

				return fileInfo.Exists;
			}
		}

		public Version Version
		{
			get{return version;}
		}

		/// <summary>
		/// Compares the versions. A typical use of this method is to determine whether
		/// an existing data file is compatible with a later version of the application.
		/// </summary>
		/// <returns>1 if this object is more recent than the parameter object,
		/// -1 if this object is older, and 0 if they are the same version</returns>
		public int CompareVersion(Version version)
		{
			if (this.version == null)
			{
				if (version != null)
					return -1;
				
				return 0;
			}
			else if (version == null)
			{
				return 1;
			}

			// Version.CompareTo can return any sign magnitude, not just -1, 0 or 1.
			return this.version.CompareTo(version);
		}

		/// Implementation

		private static int ParseInt(string s)
		{
			try
			{
				return int.Parse(s);
			}
			catch
			{
				// An unparsable part becomes -1, which means the version is absent.
				return -1;
			}
		}

		private static VersionedFile CreateInstance(FileInfo file)
		{
			string name = file.Name;

			// Example: "settings.2.1.xml" gives ["settings", "2", "1", "xml"], so version 2.1.
			// "settings.xml" gives no version. A basename containing a dot is misparsed.
			string[] nameParts = name.Split(new char[]{'.'});
			if (nameParts.Length < 2)
				return null;

			string basename = nameParts[0];
			string extension = nameParts[nameParts.Length - 1];

			int major = nameParts.Length > 2 ? ParseInt(nameParts[1]) : -1;
			// A name like "settings.2.xml" has no minor part, so it gets a null version.
			int minor = nameParts.Length > 3 ? ParseInt(nameParts[2]) : -1;

			Version version = (major > -1 && minor > -1) ? new Version(major, minor) : null;

			return new VersionedFile(file.Directory, basename, extension, version);
		}

		private static VersionedFile FindLatestVersion(DirectoryInfo directory, VersionedFile versioned)
		{
			FileInfo fileInfo = FileUtilities.FileInfo(directory, versioned.Filename);
			if (fileInfo.Exists)
				return versioned;

			if (!directory.Exists)
				return null;

			// The wildcard also matches other basenames with the same prefix, such as
			// "settingsOld.2.1.xml". Those parse with their own basename and are skipped below.
			FileInfo[] fileInfos = directory.GetFiles(versioned.basename + "*" + versioned.extension);
			List<VersionedFile> versionedFiles = new List<VersionedFile>();

			foreach (FileInfo file in fileInfos)
			{
				VersionedFile v = CreateInstance(file);
				if (v != null && string.Equals(v.basename, versioned.basename, StringComparison.OrdinalIgnoreCase))
					versionedFiles.Add(v);
			}

			if (versionedFiles.Count == 0)
				return null;
			else
			{
				VersionedFile[] files = new VersionedFile[versionedFiles.Count];
				versionedFiles.CopyTo(files);

				// Ascending order with null versions first; the last entry is the newest. Ties
				// keep an unspecified order.
				Array.Sort(files, delegate(VersionedFile a, VersionedFile b) { return a.CompareVersion(b.Version); });
				return files[files.Length - 1];
			}
		}

		/// <summary>
		/// Finds the latest file in a given directory that matches the basename and
		/// current version. If the file with the basename and version doesn't exist,
		/// this method will find the latest existing version of that file. 
		/// </summary>
		/// <param name="directory">Directory containing the versioned file</param>
		/// <param name="basename">basename of the versioned file</param>
		/// <param name="currentVersion">current version OR null if no version is specified</param>
		/// <returns>The versioned file or null if it could not be found</returns>
		public static VersionedFile FindLatest(DirectoryInfo directory, string basename, Version currentVersion)
		{
			VersionedFile versioned = new VersionedFile(directory, basename, "xml", currentVersion);

			FileInfo fileInfo = FileUtilities.FileInfo(directory, versioned.Filename);
			// Checked first so an exact-version match wins over newer files.
			if (fileInfo.Exists)
				return versioned;
			
			// Couldn't find file with exact version, look for latest version
			try
			{
				VersionedFile latestVersioned = FindLatestVersion(directory, versioned);
				if (latestVersioned != null)
					return latestVersioned;
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
			}

			return null;
		}
	}
}
