/*
 * Collects the results of finished jobs. OnJobFinished downloads the job's output archive from the
 * job server into a temporary file, unzips it into a subdirectory of the configured output folder,
 * and then deletes the temporary file and the job on the server. The subdirectory name is the file
 * query value of the job name read as a URI, or the job name itself, and it is rejected if it
 * would resolve outside the output folder.
 */
using System;
using System.IO;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.FileShare;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Staging {
    public class JobResultProcessor : IDisposable {
        private JobResultProcessorConfiguration configuration;
        private IJobServer jobServer;

		private JobResultProcessor(
			JobResultProcessorConfiguration configuration,
			IJobServer jobServer) {
			this.configuration = configuration;
			this.jobServer = jobServer;
		}
		
		public static JobResultProcessor CreateInstance(
			JobStagingAreaConfiguration stagingAreaConfiguration,
			IJobServer jobServer) {

			JobResultProcessor jobResultProcessor = null;

			// No processor is created when the staging area has no valid output directory
			// configuration.
			if (!DirectoryConfiguration.IsValid(stagingAreaConfiguration.Output)) {
				return null;
			}
			
			JobResultProcessorConfiguration configuration =
				new JobResultProcessorConfiguration(stagingAreaConfiguration.Output);

			jobResultProcessor = new JobResultProcessor(configuration, jobServer);

			return jobResultProcessor;
		}
		
		public void Dispose() {
		}
        
        public bool OnJobFinished(Job job) {
			// Locking the instance serializes result processing, so one processor never unzips two
			// jobs at the same time.
			lock (this) {
	            Logger.Information(
	                "Processing results of " + job.Name);

	            bool result = false;

	            FileInfo jobOutputResultFile = FileUtilities.NewTempFile();
	            
	            try {
	                bool transferResult = DownloadJobResult(
	                    jobServer,
	                    job,
	                    jobOutputResultFile);

	                if (transferResult) {
	                    // place this output results into this directory
	                    DirectoryInfo directoryInfo = GetJobOutputDirectory(
	                        job);


	                    if (directoryInfo != null) {
	                        Logger.Information(
	                            "Storing results in " + directoryInfo.FullName);

	                        result = ZipUtilities.Unzip(jobOutputResultFile,
	                                                    directoryInfo);
	                    }
	                    else {
	                        Logger.Error("Couldn't determine output directory for job " + job.Name);
	                    }
	                }
	            }
	            finally {
	                // Runs on success and on failure alike, so the job is removed from the server
	                // even when its results could not be stored.
	                FileUtilities.DeleteFile(jobOutputResultFile);

	                // remove this job!
	                jobServer.DeleteJob(job.Guid, false);
	            }

	            return result;
			}
        }
        
        private DirectoryInfo GetJobOutputDirectory(
                Job job) {
                
            UriReader uriReader = UriReader.CreateInstance(job.Name);
            
            // For example, a name whose query holds file=report yields report as the directory
            // name.
            string fileName = uriReader != null ? uriReader.GetQueryValue("file") : null;
            
            if (fileName == null) {
                Logger.Warning("Couldn't determine input file name");
                
                fileName = job.Name;
            }
            
            DirectoryInfo outputDirectory = configuration.OutputDirectory.DirectoryInfo;

            if (!IsInsideDirectory(outputDirectory, fileName)) {
                Logger.Error("Output directory name '" + fileName + "' leaves the output folder");

                return null;
            }

            return FileUtilities.NewDirectory(outputDirectory, fileName);
        }

        private static bool IsInsideDirectory(DirectoryInfo baseDirectory, string name) {
            try {
                // The base path gets exactly one trailing separator, so a sibling such as C:\out2
                // does not pass a prefix check against C:\out.
                string basePath = Path.GetFullPath(baseDirectory.FullName)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                    + Path.DirectorySeparatorChar;
                // GetFullPath resolves .. segments, so with base C:\out\ the name ..\x becomes
                // C:\x and fails the check. A rooted name replaces the base in Path.Combine and
                // fails as well.
                string targetPath = Path.GetFullPath(Path.Combine(basePath, name));

                return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            } catch (Exception x) {
                Logger.Error(x.ToString());

                // Names that make the path APIs throw, such as ones with invalid characters, count
                // as outside.
                return false;
            }
        }

		public static bool DownloadJobResult(
			IJobServer jobServer,
			Job job,
			FileInfo targetFile) {
			
			bool result = false;

			if (targetFile != null) {

				Logger.Information(
					"Downloading result of '" + job.Name + "' to " + targetFile.FullName);
					
				if (job.OutputData != null) {
					JobServerError jobServerError = jobServer.DownloadFile(
						job.OutputData,
						targetFile);

                    // Success means the server returned no error. A job without OutputData or a
                    // null target yields false without contacting the server.
                    result = (jobServerError == null);
				}
			}

			return result;
		}
    }
}
