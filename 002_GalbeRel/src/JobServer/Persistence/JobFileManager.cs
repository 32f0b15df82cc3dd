/*
 * Maps a job's GUID to its own directory and to three fixed files in it: the input archive
 * jobin.zip, the output archive jobout.zip and the log job.log. Each file identifier has the form
 * "/<guid>/<name>" and is resolved through the FileManager base rooted at the given directory.
 */
using System;
using System.IO;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Persistence;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Persistence
{
    public class JobFileManager : FileManager, IJobFileManager
	{
		public JobFileManager(DirectoryInfo baseDirectory) : base(baseDirectory)
		{
		}

		#region Directories
		public DirectoryInfo GetDirectory(Guid jobId)
		{
			// The directory name is the same GUID string that forms the first segment of each file
			// identifier.
			return GetDirectory(jobId.ToString());
		}
		#endregion Directories

		#region Files
		public FileInfo GetInputFile(Guid jobId)
		{
			string fileIdentifier = GetInputFileIdentifier(jobId);
			return GetFile(fileIdentifier);
		}

		public FileInfo GetOutputFile(Guid jobId)
		{
			string fileIdentifier = GetOutputFileIdentifier(jobId);
			return GetFile(fileIdentifier);
		}

		public FileInfo GetLogFile(Guid jobId)
		{
			string fileIdentifier = GetLogFileIdentifier(jobId);
			return GetFile(fileIdentifier);
		}

		string GetFileIdentifier(Guid jobId, string filename)
		{
			// Guid.ToString gives the default hyphenated lowercase form, so a log file identifier
			// reads "/" + that string + "/job.log".
			return "/" + jobId.ToString() + "/" + filename;
		}

		// Input File 
		// --------------
		public string GetInputFileIdentifier(Guid jobId)
		{
			return GetFileIdentifier(jobId, "jobin.zip");
		}

		// Output File
		// --------------
		public string GetOutputFileIdentifier(Guid jobId)
		{
			return GetFileIdentifier(jobId, "jobout.zip");
		}

		// Log File
		// ---------
		public string GetLogFileIdentifier(Guid jobId)
		{
			return GetFileIdentifier(jobId, "job.log");
		}
		#endregion Files
	}
}
