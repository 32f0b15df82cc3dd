using System;

namespace GalbeRel.JobServer.Types
{
    /// <summary>
    /// The results of deleting a job.
    /// </summary>
    [Serializable]
    public class DeleteJobResult
    {
        /// <summary>
        /// True, if the Job was deleted from the database.
        /// </summary>
        private bool deleted;

        /// <summary>
        /// True, if the Job should be killed, because it was marked as 'Running', but had no associated job process.
        /// </summary>
        private bool killed;

        /// <summary>
        /// Defaults to neither deleted nor killed, which also serves as the serializer's starting
        /// state.
        /// </summary>
        public DeleteJobResult()
            : this(false, false)
        {
        }

        /// <summary>
        /// Both flags can be true at once: a job can be deleted and also need killing.
        /// </summary>
        public DeleteJobResult(bool deleted, bool killed)
        {
            this.deleted = deleted;
            this.killed = killed;
        }

        public bool Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }

        public bool Killed
        {
            get { return killed; }
            set { killed = value; }
        }
    }
}
