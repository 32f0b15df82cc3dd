/*
 * Settings for job staging: the job server endpoint, a list of staging area settings and a polling
 * interval. It upgrades old settings by adding one default staging area when none exist, and
 * counts as valid once any single area is valid.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer.Staging
{
	public class JobStagingConfiguration
	{
		#region class members
		private MessageEndPoint jobServerEndPoint;
		private List<JobStagingAreaConfiguration> jobStagingAreaConfigurations;
		private int pollingIntervalInSeconds;
		#endregion



		#region construction
		/// <summary>
		/// Starts with an empty area list and a 30-second polling interval; the endpoint stays null
		/// until set.
		/// </summary>
		public JobStagingConfiguration()
		{
			this.jobStagingAreaConfigurations = new List<JobStagingAreaConfiguration>();
			this.pollingIntervalInSeconds = 30;
		}
		#endregion



		#region public properties
		public MessageEndPoint JobServerEndPoint
		{
			get {	return jobServerEndPoint; }
			set {	jobServerEndPoint = value; }
		}

		/// <summary>
		/// XmlElement writes the list as repeated JobStagingArea elements without a wrapping list
		/// element.
		/// </summary>
		[XmlElement("JobStagingArea")]
		public List<JobStagingAreaConfiguration> JobStagingAreaConfigurations
		{
			get {	return jobStagingAreaConfigurations; }
			set {	jobStagingAreaConfigurations = value; }
		}
		
		public int PollingIntervalInSeconds
		{
			get {	return pollingIntervalInSeconds; }
			set {	pollingIntervalInSeconds = value; }
		}
		#endregion


		#region public methods
		#region configuration methods
		/// <summary>
		/// The version argument is not used; the only upgrade is to add a single default area when
		/// the list is empty, returning true exactly then. The list must be non-null, as the
		/// constructor leaves it.
		/// </summary>
		public bool Update(Version upgradeFromVersion)
		{
			bool updated = false;
			
			if (this.jobStagingAreaConfigurations.Count == 0)
			{
				this.jobStagingAreaConfigurations.Add(new JobStagingAreaConfiguration());
				updated = true;
			}
			
			return updated;
		}

		/// <summary>
		/// True as soon as one area passes its own check; a null configuration, a null list or an
		/// empty list gives false.
		/// </summary>
		public static bool IsValid(JobStagingConfiguration configuration)
		{
			List<JobStagingAreaConfiguration> areaConfigs = configuration != null ? configuration.JobStagingAreaConfigurations : null;
			if (areaConfigs != null)
			{
				foreach (JobStagingAreaConfiguration areaConfig in areaConfigs)
				{
					if (JobStagingAreaConfiguration.IsValid(areaConfig))
						return true;
				}
			}
			return false;
		}
		#endregion
		#endregion
	}

}
