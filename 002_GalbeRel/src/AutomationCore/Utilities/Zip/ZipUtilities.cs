/*
 * Wraps SharpZipLib to check, unpack and pack zip archives. IsZipFile treats a file as a zip only
 * if it exists and a first entry can be read; any error counts as not a zip. Unzip and Zip create
 * a reader or builder, return false if that fails, hand the work to it, and close it in a finally
 * block.
 */
using System;
using System.IO;

using GalbeRel.AutomationCore.Logging;
using ICSharpCode.SharpZipLib.Zip;

namespace GalbeRel.AutomationCore.Utilities.Zip
{
  public class ZipUtilities
  {
    public static bool IsZipFile(FileInfo file)
    {
      bool result = false;
      if (FileUtilities.Exists(file))
      {
        ZipInputStream inputStream = null;
        try
        {
          inputStream = new ZipInputStream(File.OpenRead(file.FullName));
          if (null != inputStream)
          {
             // Only the first entry is read, so an archive with no entries also returns false.
             ZipEntry entry = inputStream.GetNextEntry();
            result = (null != entry);
          }
        }
        catch (Exception)
        {
        }
        finally
        {
          if (null != inputStream)
          {
            inputStream.Close();
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Unzips a zip file to a specified directory
    /// </summary>
    /// <returns>'true' if success, 'false' if failed</returns>
    public static bool Unzip(FileInfo inputFile, DirectoryInfo outputDirectory)
    {
      ZipReader reader = ZipReader.CreateInstance(inputFile);
      if (null == reader)
      {
        return false;
      }
      try
      {
        return reader.Unzip(outputDirectory);
      }
      finally
      {
        reader.Close();
      }
    }

    public static bool Zip(FileInfo outputFile, DirectoryInfo directory, bool includeDirectoryName)
    {
      // By default entry names are written with the Unicode option enabled.
      return Zip(outputFile, directory, includeDirectoryName, true);
    }

    public static bool Zip(FileInfo outputFile, DirectoryInfo directory, bool includeDirectoryName, bool useUnicode)
    {
      ZipBuilder builder = ZipBuilder.CreateInstance(outputFile, useUnicode);
      if (null == builder)
      {
        return false;
      }
      try
      {
        return builder.Add(directory, includeDirectoryName);
      }
      finally
      {
        builder.Close();
        // Refresh reloads the cached file state, so properties such as Exists and Length on the
        // caller's FileInfo describe the written archive.
        outputFile.Refresh();
      }
    }
  }
}
