/*
 * Static helpers for three tasks: finding out the state of a remote job server, zipping and
 * unzipping job data, and checking whether a progress message fits the job's current state.
 * GetJobServerStatus first asks the server for its status through a proxy. If that fails or the
 * host cannot be resolved, it resolves the hostname again and retries once with the new address.
 * If there is still no answer, it classifies the failure by pinging the machine and trying to read
 * the server's version. The pack and unpack helpers return null on success, or a JobServerError
 * that carries the error code.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager.Persistence;
using GalbeRel.JobServer.States;
using System;
using System.IO;
using System.Net;

namespace GalbeRel.JobServer
{    
    public static class JobServerUtilities
    {
        private static JobServerStatus ReadStatus(IProxyFactory<IJobServer> proxyFactory, MessageEndPoint remoteServer)
        {
            // A null proxy is reported as UnresolvableHost straight away, without any remote call.
            IJobServer jobServer = proxyFactory.CreateProxy(remoteServer);

            if (jobServer == null)
                return new JobServerStatus(remoteServer, ConnectionState.UnresolvableHost);

            try
            {
                // Exceptions are logged and the method returns null, so the caller can go on to
                // classify the failure.
                return jobServer.GetJobServerStatus();
            }
            catch (Exception x)
            {
                Logger.Error(x.ToString());
            }
            
            return null;
        }

        private static Version ReadVersion(IProxyFactory<IJobServer> proxyFactory, MessageEndPoint remoteServer)
        {
            IJobServer jobServer = proxyFactory.CreateProxy(remoteServer);            
            if (jobServer != null)
            {
                try
                {                                      
                    // Called only after the status query failed. A readable version means the
                    // service answers but not the status call, which the caller reports as
                    // Incompatible.
                    var appInfo = jobServer.GetApplicationInfo();
                    if (appInfo != null)
                       return appInfo.Version;
                }
                catch (Exception x)
                {
                    Logger.Error(x.ToString());
                }
            }

            return null;
        }

        public static JobServerStatus GetJobServerStatus(IProxyFactory<IJobServer> proxyFactory, JobServerRecord remoteServer)
        {
            // Works on a clone so that the IP change below does not alter the record's own
            // endpoint. The cast requires that the record's endpoint is a MessagePort.
            MessageEndPoint remoteServerMP = (MessageEndPoint)(((MessagePort)remoteServer.MessageEndPoint).Clone());

            JobServerStatus jobServerStatus = ReadStatus(proxyFactory, remoteServerMP);

            if (jobServerStatus == null || jobServerStatus.ConnectionState == ConnectionState.UnresolvableHost)
            {
                // Maybe we got a dynamic IP address from the DHCP server
                // try to read the MP again by hostname
                IPAddress address = NetUtilities.GetIPv4Address(remoteServerMP.Hostname);
                if (address != null && !address.Equals(remoteServerMP.IPAddress))
                {
                    Logger.Warning("IP Address for '" + remoteServerMP.Hostname + "' changed");
                    remoteServerMP.IPAddressString = address.ToString();
                    jobServerStatus = ReadStatus(proxyFactory, remoteServerMP);
                }
            }

            if (jobServerStatus == null)
            {
                // Order of classification: a machine that does not respond is MachineOffline; a
                // responding machine with a readable version is Incompatible; anything else is
                // ServiceOffline.
                if (!NetUtilities.IsMachineResponding(remoteServerMP.IPAddress))
                {
                    jobServerStatus = new JobServerStatus(remoteServerMP, ConnectionState.MachineOffline);
                }
                else
                {
                    Version remoteServerVersion = ReadVersion(proxyFactory, remoteServerMP);

                    if (remoteServerVersion != null)
                    {
                        jobServerStatus = new JobServerStatus(remoteServerMP, ConnectionState.Incompatible);
                        jobServerStatus.Version = remoteServerVersion;
                    }
                    else
                    {
                        jobServerStatus = new JobServerStatus(remoteServerMP, ConnectionState.ServiceOffline);
                    }
                }
            }
            if (jobServerStatus != null)
            {
                // The enabled flag comes from the local server record, not from the remote server.
                jobServerStatus.IsEnabled = remoteServer.IsEnabled;
            }
            return jobServerStatus;
        }
       
        internal static JobServerError UnpackInputData(Job job, FileInfo jobInputFile, DirectoryInfo inputDataDirectory)
        {
            // An empty input file is rejected as InputDataInvalid before any unzip is tried.
            if (FileUtilities.IsEmpty(jobInputFile))
            {
                Logger.Error("No input data found for job " + job.Name);
                return JobServerError.Create(ErrorCode.InputDataInvalid, job.Name);
            }

            // Unzips into the given directory; a failure gives UnzipFailed and success gives null.
            if (!ZipUtilities.Unzip(jobInputFile, inputDataDirectory))
            {
                return JobServerError.Create(ErrorCode.UnzipFailed, job.Name);
            }
            Logger.Information("Unzipped file to " + inputDataDirectory.FullName);
            return null;
        }

        internal static JobServerError PackOutputData(Job job, FileInfo jobOutputFile, DirectoryInfo outputDirectory)
        {
            // A directory with neither files nor subdirectories gives NoOutputFilesFound, which is
            // created without the job name, unlike the other errors.
            if (outputDirectory.GetDirectories().Length == 0 && outputDirectory.GetFiles().Length == 0)
            {
                Logger.Error("No output files found in " + outputDirectory.FullName);
                return JobServerError.Create(ErrorCode.NoOutputFilesFound);
            }

            // The job's ZipUnicode parameter, read through IsZipUnicode, is passed to the zip
            // routine.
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
        /// Request - Response can arrive in a non-deterministic order
        /// check whether it is allowed to process the corresponding response
        /// Checks for 'delayed messages', 'time warps', or missed statii
        /// </summary>
        /// <param name="job">The client job</param>        
        /// <param name="progress">The progress from the server respond</param>
        /// <returns>Whether the message was process inrightorder</returns>
        internal static bool IsProgressMessageInRightOrder(Job job, int progress)
        {
            // Any progress arriving after the job reached a final state is rejected.
            if (JobServerEnums.IsFinalizedState(job.Status))
            {
                Logger.Warning("Received job progress message although job is finished.");
                return false;
            }

            // Progress is compared only while Running; other non-final states accept any value.
            // With the job at 40, a message with 40 is a duplicate, 30 is out of order and 55 is
            // accepted.
            if (job.Status == JobStatus.Running)
            {
                // didn't receive status changedEvent
                if (job.Progress == progress)
                {
                    return false;
                }
                else if (job.Progress > progress)
                {                    
                    Logger.Verbose("Inconsistent progress sequence = " + progress + " after " + job.Progress + " - ignoring");
                    return false;
                }
            }
            return true;
        }
    }
}
