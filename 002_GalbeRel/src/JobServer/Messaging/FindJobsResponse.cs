/*
 * Carries the result of a job search back to the caller. The proxy's FindJobs sends a
 * FindJobsRequest, casts the reply to this type and returns its JobList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Activities;
using GalbeRel.AutomationCore.FileTransfer.Client;
using GalbeRel.AutomationCore.FileTransfer.FileProviders;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Printing.Pdf;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.States.Legacy;

namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class FindJobsResponse : XmlResponse
	{
		private List<Job> jobList;
		
		public FindJobsResponse() : base()
		{
			// The list starts empty, so a reply with no matches gives an empty list rather than
			// null. The setter can still replace it with null.
			jobList = new List<Job>();
		}
		
		public List<Job> JobList
        {
			get
            {
				return jobList;
			}
			set
            {
				jobList = value;
			}
		}
	}
}
