/*
 * Serializable status of a job spooler: lists of supported and accepted job types, total and free
 * disk space, and the number of queued jobs.
 */
using System;
using System.Collections.Generic;

namespace GalbeRel.JobServer.States.Legacy
{
  [Serializable]
  public class JobSpoolerStatus
  {
    private List<string> supportedJobTypes;
    private List<string> acceptedJobTypes;
    private ulong totalDiskSpace;
    private ulong freeDiskSpace;
    private int jobsInQueue;
    

		/// <summary>
		/// Both lists start empty, so the Add methods work on a fresh instance; the setters can
		/// replace them wholesale.
		/// </summary>
		public JobSpoolerStatus()
		{
			supportedJobTypes = new List<string>();
			acceptedJobTypes = new List<string>();
		}
    
    public int JobsInQueue
    {
      get { return jobsInQueue;
      }
      set { jobsInQueue = value;
      }
    }
    
    public List<string> SupportedJobTypes
    {
      get { return supportedJobTypes;
      }
      set { supportedJobTypes = value;
      }
    }
    
    public List<string> AcceptedJobTypes
    {
      get { return acceptedJobTypes;
      }
      set { acceptedJobTypes = value;
      }
    }

    public ulong TotalDiskSpace
    {
      get { return totalDiskSpace;
      }
      set { totalDiskSpace = value;
      }
    }

    public ulong FreeDiskSpace
    {
      get { return freeDiskSpace;
      }
      set { freeDiskSpace = value;
      }
    }

		/// <summary>
		/// Adds a type only if the list lacks it; List.Contains uses default string equality, so
		/// "Drafting" and "drafting" are kept as two entries.
		/// </summary>
		public void AddSupportedJobType(string jobType)
		{
			if(!supportedJobTypes.Contains(jobType))
			{
				supportedJobTypes.Add(jobType);
			}
		}

		/// <summary>
		/// Same duplicate rule as for supported types.
		/// </summary>
		public void AddAcceptedJobType(string jobType)
		{
			if(!acceptedJobTypes.Contains(jobType))
			{
				acceptedJobTypes.Add(jobType);
			}
		}
  }
}
