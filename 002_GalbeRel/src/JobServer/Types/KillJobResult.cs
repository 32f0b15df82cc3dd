/*
 * Pairs two flags, Killed and Existed, that the proxy's KillJob returns from a KillJobResponse.
 * The parameterless constructor sets both flags to false.
 */
namespace GalbeRel.JobServer.Types
{
    public class KillJobResult
    {
        public KillJobResult() : this(false, false)
        {
        }

        public KillJobResult(bool killed, bool existed)
        {
            this.killed = killed;
            this.existed = existed;
        }

        public bool Killed
        {
            get { return this.killed; }
            set { this.killed = value; }
        }

        public bool Existed
        {
            get { return this.existed; }
            set { this.existed = value; }
        }

        private bool killed;
        private bool existed;
    }
}
