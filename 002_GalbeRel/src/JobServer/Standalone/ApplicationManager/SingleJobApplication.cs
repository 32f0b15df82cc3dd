using System.Diagnostics;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;


namespace GalbeRel.JobServer.Standalone.ApplicationManager
{
    /// <summary>
    /// A SingleJobApplication runs a single job in segregated memory.
    /// </summary>
    public class SingleJobApplication : AbstractApplication
    {
        #region Initialize and Terminate

        internal SingleJobApplication(ProcessStartInfo startInfo)
            : base(startInfo)
        {
        }

        #endregion // Intialize and Terminate

        #region Public Interface

        /// <summary>
        /// Start the operation.
        /// </summary>
        public override bool RunJob(Job job)
        {
            // Job is assigned before Start so the started application has it available.
            Job = job;
            // The result of Start is passed straight back as the job's success flag.
            return Start();
        }

        #endregion Public Interface
    }
}
