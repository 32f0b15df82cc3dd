/*
 * Downloads a finished job's zipped output from the job server and unpacks it into a subdirectory
 * of the configured output directory. CreateInstance returns null when the output directory
 * configuration is invalid. OnJobFinished is serialized by a lock on the instance and handles one
 * job at a time. The temporary zip and the job on the server are deleted on every path. The
 * subdirectory is named after the "file" query value of the job name read as a URI, or else after
 * the job name itself. It is rejected if it resolves outside the base directory.
 */
using System;
using System.IO;

using GalbeRel.AutomationCore.FileShare;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Utilities.Zip;

namespace GalbeRel.JobServer.Staging
{
	/// <summary>
	/// Downloads and Unzips job results into output directory.
	/// </summary>
	public class JobResultProcessor : IDisposable
	{
		private JobResultProcessorConfiguration configuration;
		private IJobServer jobServer;

		private JobResultProcessor(JobResultProcessorConfiguration configuration, IJobServer jobServer)
		{
			this.configuration = configuration;
			this.jobServer = jobServer;
		}

		public static JobResultProcessor CreateInstance(JobStagingAreaConfiguration stagingAreaConfiguration, IJobServer jobServer)
		{
			JobResultProcessor jobResultProcessor = null;
			// Callers must handle the null result that an invalid output configuration produces.
			if (DirectoryConfiguration.IsValid(stagingAreaConfiguration.Output))
			{
				JobResultProcessorConfiguration configuration = new JobResultProcessorConfiguration(stagingAreaConfiguration.Output);
				jobResultProcessor = new JobResultProcessor(configuration, jobServer);
			}
			return jobResultProcessor;
		}

		public void Dispose()
		{
		}

		public bool OnJobFinished(Job job)
		{
			// Locking on the instance means concurrent finish notifications are processed one
			// after another.
			lock (this)
			{
				Logger.Information("Processing results of " + job.Name);

				bool success = false;
				FileInfo zipFile = FileUtilities.NewTempFile();

				try
				{
					bool downloaded = DownloadJobResult(this.jobServer, job, zipFile);
					if (downloaded)
					{
						DirectoryInfo outputDirectory = GetJobOutputDirectory(job);
						if (outputDirectory != null)
						{
							Logger.Information("Storing results in " + outputDirectory.FullName);
							success = ZipUtilities.Unzip(zipFile, outputDirectory);
						}
						else
						{
							Logger.Error("Couldn't determine output directory for job " + job.Name);
						}
					}
				}
				finally
				{
					// Runs even if the download or unzip throws, and the job is deleted from the
					// server whether or not its results were stored.
					FileUtilities.DeleteFile(zipFile);
					jobServer.DeleteJob(job.Guid, false);
				}
				return success;
			}
		}
		
		private DirectoryInfo GetJobOutputDirectory(Job job)
		{
			UriReader uriReader = UriReader.CreateInstance(job.Name);
			// UriReader may give null, and so may the query lookup; either way the job name is
			// used as the directory name instead.
			string fileName = uriReader != null ? uriReader.GetQueryValue("file") : null;
			if (fileName == null)
			{
				Logger.Warning("Couldn't determine input file name");
				fileName = job.Name;
			}
			DirectoryInfo baseDirectory = this.configuration.OutputDirectory.DirectoryInfo;
			DirectoryInfo outputDirectory = FileUtilities.NewDirectory(baseDirectory, fileName);
			// fileName comes from the job name and may hold relative segments, so the resolved
			// directory is checked against the base before use.
			if (outputDirectory != null && !IsWithinDirectory(baseDirectory, outputDirectory))
			{
				Logger.Warning("Output directory for job " + job.Name + " is outside of " + baseDirectory.FullName);
				return null;
			}
			return outputDirectory;
		}

		private static bool IsWithinDirectory(DirectoryInfo baseDirectory, DirectoryInfo directory)
		{
			// Both paths are normalized and given exactly one trailing separator, so a sibling
			// cannot match by prefix. Example: base C:\out becomes C:\out\. C:\out2 becomes
			// C:\out2\, which does not match, and C:\out\..\x becomes C:\x\, which also fails.
			// Case is ignored.
			string basePath = Path.GetFullPath(baseDirectory.FullName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string path = Path.GetFullPath(directory.FullName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		public static bool DownloadJobResult(IJobServer jobServer, Job job, FileInfo targetFile)
		{
			bool downloaded = false;
			
			if (targetFile != null)
			{
				Logger.Information("Downloading result of '" + job.Name + "' to " + targetFile.FullName);
				
				// Without OutputData the server is not contacted and the result is false; a null
				// error from DownloadFile counts as downloaded.
				if (job.OutputData != null)
				{
					JobServerError error = jobServer.DownloadFile(job.OutputData, targetFile);
					downloaded = (error == null);
				}
			}
			return downloaded;
		}
	}
}
