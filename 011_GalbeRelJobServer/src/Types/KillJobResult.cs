namespace GalbeRel.JobServer.Types
{
    /// <summary>
    /// Result of a kill job request
    /// </summary>
    public class KillJobResult
    {
        /// <summary>
        /// Both default to false: nothing existed and nothing was killed.
        /// </summary>
        private bool killed ;
        private bool existed;

        public KillJobResult() : this(false, false)
        {
            // Empty
        }

        public KillJobResult(bool killed, bool existed)
        {
            this.killed = killed;
            this.existed = existed;
        }

        /// <summary>
        /// Returns true if job was actually killed.
        /// </summary>
        public bool Killed
        {
            get { return this.killed ; }
            set { this.killed = value; }
        }

        /// <summary>
        /// Returns true if there was a need to kill the job.
        /// (Not 'Completed', 'Rejected' or 'Failed').
        /// </summary>
        public bool Existed
        {
            get { return this.existed; }
            set { this.existed = value; }
        }
    }
}
