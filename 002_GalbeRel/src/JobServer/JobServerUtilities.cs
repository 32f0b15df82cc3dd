using System;
using System.Data;
using System.IO;
using System.Net;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager.Persistence;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer
{
	public static class JobServerUtilities
	{
		#region JobServerStatus

		#region ReadStatus

		/// <summary>
		/// Returns UnresolvableHost when no proxy can be made, and null when the call throws, so
		/// the caller can probe further.
		/// </summary>
		private static JobServerStatus ReadStatus(IProxyFactory<IJobServer> proxyFactory, MessageEndPoint remoteServer)
		{
			IJobServer proxy = proxyFactory.CreateProxy(remoteServer);
			if (proxy == null)
			{
				return new JobServerStatus(remoteServer, ConnectionState.UnresolvableHost);
			}

			try
			{
				return proxy.GetJobServerStatus();
			}
			catch (Exception ex)
			{
				Logger.Error(ex.ToString());
			}

			return null;
		}

		#endregion

		#region ReadVersion

		/// <summary>
		/// Returns null when there is no proxy, no info, or the call throws; the error is only
		/// logged.
		/// </summary>
		private static Version ReadVersion(IProxyFactory<IJobServer> proxyFactory, MessageEndPoint remoteServer)
		{
			IJobServer proxy = proxyFactory.CreateProxy(remoteServer);
			if (proxy != null)
			{
				try
				{
					ApplicationInfo applicationInfo = proxy.GetApplicationInfo();
					if (applicationInfo != null)
					{
						return applicationInfo.Version;
					}
				}
				catch (Exception ex)
				{
					Logger.Error(ex.ToString());
				}
			}

			return null;
		}

		#endregion

		/// <summary>
		/// Get the server status in a synchronous manner from the remote server.
		/// </summary>
		/// <param name="proxyFactory"></param>
		/// <param name="remoteServer"></param>
		/// <returns>the status of the remote server</returns>
		public static JobServerStatus GetJobServerStatus(IProxyFactory<IJobServer> proxyFactory, JobServerRecord remoteServer)
		{
			// Works on a clone so a new IP address found here never changes the stored record.
			MessageEndPoint endPoint = (MessageEndPoint) remoteServer.MessageEndPoint.Clone();

			// try to read status
			JobServerStatus status = ReadStatus(proxyFactory, endPoint);
			// On failure, resolves the host name again and retries once, but only if the address
			// has changed.
			if (status == null || status.ConnectionState == ConnectionState.UnresolvableHost)
			{
				// try to resolve the host name
				IPAddress ipAddress = NetUtilities.GetIPv4Address(endPoint.Hostname);
				if (ipAddress != null && !ipAddress.Equals(endPoint.IPAddress))
				{
					Logger.Warning("IP Address for '" + endPoint.Hostname + "' changed");
					endPoint.IPAddressString = ipAddress.ToString();

					// try to get job server status
					status = ReadStatus(proxyFactory, endPoint);
				}
			}

			// Sorts out a failed status: no ping reply means MachineOffline, a readable version
			// means Incompatible, otherwise ServiceOffline.
			if (status == null)
			{
				if (!NetUtilities.IsMachineResponding(endPoint.IPAddress))
				{
					status = new JobServerStatus(endPoint, ConnectionState.MachineOffline);
				}
				else
				{
					Version version = ReadVersion(proxyFactory, endPoint);
					if (version != null)
					{
						status = new JobServerStatus(endPoint, ConnectionState.Incompatible);
						status.Version = version;
					}
					else
					{
						status = new JobServerStatus(endPoint, ConnectionState.ServiceOffline);
					}
				}
			}

			if (status != null)
			{
				// the job server itself has no knowledge whether it is disabled via the server manager
				// so we take this information and adjust the status accordingly
				status.IsEnabled = remoteServer.IsEnabled;
			}

			return status;
		}

		#endregion

		#region Utilities

		/// <summary>
		/// Returns null on success; an empty or missing input file counts as invalid input.
		/// </summary>
		internal static JobServerError UnpackInputData(Job job, FileInfo jobInputFile, DirectoryInfo inputDataDirectory)
		{
			// ######################### EXTRACTING INPUT DATA ##########################
			if (FileUtilities.IsEmpty(jobInputFile))
			{
				Logger.Error("No input data found for job " + job.Name);
				return JobServerError.Create(ErrorCode.InputDataInvalid, job.Name);
			}

			if (!ZipUtilities.Unzip(jobInputFile, inputDataDirectory))
			{
				return JobServerError.Create(ErrorCode.UnzipFailed, job.Name);
			}
			Logger.Information("Unzipped file to " + inputDataDirectory.FullName);
			return null;
		}

		/// <summary>
		/// Fails when the output directory holds no files and no subdirectories, so an empty
		/// archive is never made.
		/// </summary>
		internal static JobServerError PackOutputData(Job job, FileInfo jobOutputFile, DirectoryInfo outputDirectory)
		{
			if (outputDirectory.GetDirectories().Length == 0 && outputDirectory.GetFiles().Length == 0)
			{
				Logger.Error("No output files found in " + outputDirectory.FullName);
				return JobServerError.Create(ErrorCode.NoOutputFilesFound);
			}

			if (ZipUtilities.Zip(jobOutputFile, outputDirectory, false, job.IsZipUnicode))
			{
				Logger.Information("Zipped data to " + jobOutputFile.FullName);
			}
			else
			{
				return JobServerError.Create(ErrorCode.ZipFailed, job.Name);
			}

			return null;
		}

		/// <summary>
		/// ensures that a certain progress message is allowed given the current state of job progress
		/// </summary>
		/// <param name="progress"></param>
		/// <returns>whether the message is allowed</returns>
		internal static bool IsProgressMessageInRightOrder(Job job, int progress)
		{
			if (JobServerEnums.IsFinalizedState(job.Status))
			{
				Logger.Warning("Received job progress message although job is finished.");
				return false;
			}

			if (job.Status == JobStatus.Running)
			{
				// ignore duplicate events
				if (job.Progress == progress)
				{
					return false;
				}
				else if (job.Progress > progress)
				{
					// this prohibits moving backwards
					Logger.Verbose("Inconsistent progress sequence = " + progress + " after " + job.Progress + " - ignoring");
					return false;
				}
			}
			return true;
		}
		#endregion
	}
}
