/*
 * Carries file metadata for one job: its input, output and log file infos and a list of
 * file-transfer connection strings. Both constructors create an empty connection list. The three
 * file infos stay null until set.
 */
using GalbeRel.AutomationCore;
using System;
using System.Collections.Generic;

namespace GalbeRel.JobServer.Types
{
    [Serializable]    
    public class JobFileInfo
    {
        private Guid jobGuid;
        private ManagedFileInfo inputFileInfo;
        private ManagedFileInfo outputFileInfo;
        private ManagedFileInfo logFileInfo;
        private List<string> fileTransferConnections;

        public JobFileInfo() 
        {
            // The parameterless form leaves the GUID as Guid.Empty.
            fileTransferConnections = new List<string>();
        }

        public JobFileInfo(Guid jobGuid) 
        {
            this.jobGuid = jobGuid;
            // Each instance gets its own empty list, so adding connections never affects another
            // instance.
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
            set { fileTransferConnections = value; }
        }
        
    }
}
