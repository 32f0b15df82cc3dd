/*
 * Serializable record that links a job's Guid to its input, output and log files and to a list of
 * file transfer connection strings. Both constructors create an empty connection list, while the
 * three file infos stay null until they are assigned.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net.Files;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Types
{
	/// <summary>
	/// Information about files associated with a Job
	/// </summary>
	[Serializable]
	public class JobFileInfo
	{
		public JobFileInfo()
		{
			// The parameterless constructor leaves JobGuid at its default value.
			fileTransferConnections = new List<string>();
		}
	
		public JobFileInfo(Guid jobGuid)
		{
			this.jobGuid = jobGuid;
			fileTransferConnections = new List<string>();
		}
	
		public Guid JobGuid 
		{ 
			get { return jobGuid; } 
			set { jobGuid = value; }
		}
               
		public ManagedFileInfo InputFileInfo
		{
			get { return inputFileInfo; }
			set { inputFileInfo = value; }
		}

		public ManagedFileInfo OutputFileInfo
		{
			get { return outputFileInfo; }
			set { outputFileInfo = value; }
		}

		public ManagedFileInfo LogFileInfo
		{
			get { return logFileInfo; }
			set { logFileInfo = value; }
		}
		
		public List<string> FileTransferConnections
		{
			get { return fileTransferConnections; }
			// The setter accepts null, which replaces the empty list the constructors created.
			set { fileTransferConnections = value; }
		}
		
		// Data members
		private Guid				jobGuid;
		private ManagedFileInfo	inputFileInfo = null;
		private ManagedFileInfo	outputFileInfo = null;
		private ManagedFileInfo	logFileInfo = null;
		private List<string>		fileTransferConnections;
		
	}
}
