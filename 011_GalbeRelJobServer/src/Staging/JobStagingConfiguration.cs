/*
 * Top-level staging settings: the job server endpoint, a list of staging area configurations and a
 * polling interval that defaults to 30 seconds. The XmlElement attribute makes XmlSerializer write
 * each area as a repeated JobStagingArea element directly inside the parent, without a wrapping
 * list element. Update fills an empty list with one default area. IsValid accepts the whole
 * configuration as soon as one area passes its own check.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Staging
{
    public class JobStagingConfiguration
    {
        private MessageEndPoint jobServerEndPoint;
        private List<JobStagingAreaConfiguration> jobStagingAreaConfigurations;
        private int pollingIntervalInSeconds;

        public JobStagingConfiguration()
        {
            this.jobStagingAreaConfigurations = new List<JobStagingAreaConfiguration>();
            this.pollingIntervalInSeconds = 30;
        }

        public MessageEndPoint JobServerEndPoint
        {
            get { return jobServerEndPoint; }
            set { jobServerEndPoint = value; }
        }

        [XmlElement("JobStagingArea")]
        public List<JobStagingAreaConfiguration> JobStagingAreaConfigurations
        {
            get { return jobStagingAreaConfigurations; }
            set { jobStagingAreaConfigurations = value; }
        }

        public int PollingIntervalInSeconds
        {
            get { return pollingIntervalInSeconds; }
            set { pollingIntervalInSeconds = value; }
        }

        /// <summary>
        /// upgradeFromVersion is not read. The method returns true only when it added the default
        /// area, so callers can tell whether the configuration changed. It expects the list to be
        /// non-null.
        /// </summary>
        public bool Update(Version upgradeFromVersion)
        {
            var result = false;

            if (jobStagingAreaConfigurations.Count == 0)
            {
                jobStagingAreaConfigurations.Add(new JobStagingAreaConfiguration());
                result = true;
            }

            return result;
        }

        /// <summary>
        ///   Checks whether the specified JobStagingConfiguration is valid.
        /// </summary>
        /// <param name="configuration">The JobStagingConfiguration instance.</param>
        /// <returns>True, if the configuration is valid, else False</returns>
        public static bool IsValid(JobStagingConfiguration configuration)
        {
            // One valid area is enough. With three areas where only the second is valid, the loop
            // returns true at the second and never checks the third. A null configuration, a null
            // list or an empty list gives false.
            var jobStagingAreaConfigurations = configuration != null ? configuration.JobStagingAreaConfigurations : null;
            if (jobStagingAreaConfigurations != null)
            {
                foreach (var jobStagingAreaConfiguration in jobStagingAreaConfigurations)
                {
                    if (JobStagingAreaConfiguration.IsValid(jobStagingAreaConfiguration))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
