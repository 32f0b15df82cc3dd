/*
 * Maps relative paths onto a base directory, which the constructor creates when missing, and can
 * empty that directory. GetFile and GetDirectory only build path objects and don't touch the disk.
 * They return null for a null path or when building the object throws.
 */
using System;
using System.IO;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Persistence
{
	public class FileManager : IFileManager
    {
		private DirectoryInfo baseDirectory;

		#region Constructors

		public FileManager(DirectoryInfo baseDirectory)
		{
			this.baseDirectory = baseDirectory;

			if (!baseDirectory.Exists)
			{
				Logger.Information("Creating FileManager directory " + baseDirectory.FullName);
				Directory.CreateDirectory(baseDirectory.FullName);
				// Refresh updates the cached Exists state, which would otherwise still report
				// false after creation.
				baseDirectory.Refresh();
			}
		}		

		#endregion

		#region Properties and Methods

		public DirectoryInfo BaseDirectory
		{
			get { return baseDirectory; }
		}

		public FileInfo GetFile(string relativePath)
		{
			FileInfo file = null;

			try
			{
				if (relativePath != null)
				{	
					string fullPath = GetFullPath(relativePath);
					file = new FileInfo(fullPath);
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
			}

			return file;
		}

		public DirectoryInfo GetDirectory(string relativePath)
		{
			DirectoryInfo directory = null;

			try
			{
				if (relativePath != null)
				{
					string fullPath = GetFullPath(relativePath);
					directory = new DirectoryInfo(fullPath);
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
			}

			return directory;
		}

		public void Purge()
		{
			// Deletes subdirectories recursively and then files, keeping the base directory
			// itself; each failure is logged and skipped.
			if (baseDirectory == null || !baseDirectory.Exists) { return; }

			DirectoryInfo[] directories = baseDirectory.GetDirectories();

			foreach (DirectoryInfo directory in directories)
			{
				try {
					directory.Delete(true);
				}
				catch (Exception ex) {
					Logger.Warning(ex.ToString());
				}
			}

			FileInfo[] files = baseDirectory.GetFiles();

			foreach (FileInfo file in files)
			{
				try {
					file.Delete();
				}
				catch (Exception ex) {
					Logger.Warning(ex.ToString());
				}
			}
		}

		/// <summary>
		/// Joins with a backslash after dropping one leading '/': base C:\data and "/logs/a.txt"
		/// give C:\data\logs\a.txt.
		/// </summary>
		private string GetFullPath(string relativePath)
		{
			String path = baseDirectory.ToString();
			if (!path.EndsWith("\\")) { path += "\\"; }

			bool startsWithSlash = relativePath.StartsWith("/");
			String relative = (startsWithSlash) ? relativePath.Substring(1) : relativePath;
			relative = relative.Replace('/', '\\');
			
			return path + relative;
		}
		#endregion
	}
}
