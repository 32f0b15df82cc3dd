using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Utilities.Zip
{
	/// <summary>
	/// Utility classes for zipping, unzipping files
	/// </summary>
	public class ZipUtilities
	{
		public static bool IsZipFile(FileInfo file)
		{
			bool result = false;

			if (FileUtilities.Exists(file))
			{
				ZipInputStream zipStream = null;

				try 
				{
					zipStream = new ZipInputStream(File.OpenRead(file.FullName));
					// The constructor never returns null; a bad path throws and gives false.
					if (zipStream != null)
					{
						// Strangely SharpZipLib library doesn't seem to check the Zip header up front.
						ZipEntry entry = zipStream.GetNextEntry();
						// A file that opens but has no readable entry, such as an empty archive,
						// counts as not a zip.
						result = entry != null;
					} 
				}
				catch(Exception)
				{
				}
				finally
				{
					if (zipStream != null)
						zipStream.Close();	
				}
			}

			return result;
		}

		/// <summary>
		/// Given an input archive file, the method unzips its contents into an output directory
		/// </summary>
		/// <param name="inputFile">Zip file to be unzipped</param>
		/// <param name="outputDirectory">output directory to place the unzipped files</param>
		public static bool Unzip(FileInfo inputFile, DirectoryInfo outputDirectory)
		{
			ZipReader reader = ZipReader.CreateInstance(inputFile);
			if (reader == null)
				return false;

			try
			{
				return reader.Unzip(outputDirectory);
			}
			finally
			{
				// Always closes the reader, even when Unzip throws, to release the archive file.
				reader.Close();
			}
		}

		/// <summary>
		/// Given an input directory, the method zips its contents and saves them to the output file.
		/// </summary>
		/// <param name="outputFile">output archive file that the directory is stored into</param>
		/// <param name="directory">input directory</param>
		/// <param name="includeDirectoryName">flag to Include the directory name in the archive</param>
		public static bool Zip(FileInfo outputFile, DirectoryInfo directory, bool includeDirectoryName)
		{
			return Zip(outputFile, directory, includeDirectoryName, true);
		}

		/// <summary>
		/// Given an input directory, the method zips its contents and saves them to the output file.
		/// </summary>
		/// <param name="outputFile">output archive file that the directory is stored into</param>
		/// <param name="directory">input directory</param>
		/// <param name="includeDirectoryName">flag to Include the directory name in the archive</param>
		/// <param name="useUnicode">flag to use unicode when writing filenames</param>
		public static bool Zip(FileInfo outputFile, DirectoryInfo directory, bool includeDirectoryName, bool useUnicode)
		{
			ZipBuilder builder = ZipBuilder.CreateInstance(outputFile, useUnicode);
			if (builder == null)
				return false;

			try
			{
				return builder.Add(directory, includeDirectoryName);
			}
			finally
			{
				builder.Close();
				// Refreshes the caller's FileInfo so Exists and Length reflect the written
				// archive.
				outputFile.Refresh();
			}
		}
	}
}
