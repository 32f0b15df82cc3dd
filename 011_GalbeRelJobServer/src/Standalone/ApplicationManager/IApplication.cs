using GalbeRel.AutomationCore;

namespace GalbeRel.JobServer.Standalone.ApplicationManager
{
    /// <summary>
    /// One running application instance that handles a single job at a time.
    /// </summary>
    public interface IApplication : IDisposable2
    {
        /// <summary>
        /// Returns the job that is handled by this application.
        /// </summary>
        Job Job { get; }

        /// <summary>
        /// Start launches the application; RunJob then hands it a job.
        /// </summary>
        bool Start();
        bool RunJob(Job job);

        /// <summary>
        /// Kill the application.
        /// </summary>
        /// <returns>True if the application was successfully killed, false otherwise.</returns>
        bool Kill();
    }
}
