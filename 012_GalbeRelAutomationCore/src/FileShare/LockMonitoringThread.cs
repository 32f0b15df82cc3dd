/*
 * Background loop that calls the owning lock's Check every 60 seconds so stale lock files are
 * force-released; it never stops itself because Action returns true.
 */
using System;
using GalbeRel.AutomationCore.Threading;

namespace GalbeRel.AutomationCore.FileShare
{
    internal class LockMonitoringThread : BackgroundLoop
    {

        private FileShareLock fileShareLock;

        internal LockMonitoringThread(FileShareLock fileShareLock) : base(60)
        {
            this.fileShareLock = fileShareLock;
        }

        protected override bool Action()
        {
            this.fileShareLock.Check();
            return true;
        }
    }
}
