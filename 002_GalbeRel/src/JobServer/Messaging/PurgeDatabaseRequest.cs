/*
 * Message with no payload that makes the receiving job server purge its job database; DoExecute
 * leaves the response's fields untouched.
 */
using System;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class PurgeDatabaseRequest : AbstractExecutableXmlRequest<IJobServer, PurgeDatabaseResponse>
    {
        public PurgeDatabaseRequest()
        {
        }

        protected override void DoExecute(IJobServer jobServer, PurgeDatabaseResponse response)
        {
            jobServer.PurgeDatabase();
        }
    }
}
