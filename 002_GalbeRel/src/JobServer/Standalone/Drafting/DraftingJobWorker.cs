/*
 * Drafting job worker whose only job-specific code here supplies its default list of supported job
 * types. All running logic comes from AbstractDraftingJobWorker.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager;
using GalbeRel.JobServer.Standalone.Modeling;
using GalbeRel.JobServer.Types;
using GalbeRel.JobServer.Utilities;
using GalbeRel.DraftingAutomationCore;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.JobServer.Configuration;
using GalbeRel.DraftingAutomationCore.Communier;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Utilities;
using System.IO;
using GalbeRel.AutomationCore.Process;

namespace GalbeRel.JobServer.Standalone.Drafting
{
    /// <summary>
    /// Runs a single job at a time, using the JobType and associated BatFiles to find out how to run it.
    /// </summary>
    public class DraftingJobWorker : AbstractDraftingJobWorker
    {
        public DraftingJobWorker()
        {
        }

        /// <summary>
        /// A new single-element list holding the drafting job type constant is built on every read.
        /// </summary>
        protected override List<string> DefaultSupportedJobTypes
        {
            get
            {
                return Lists.Create<string>(DraftingJobTypeConfiguration.JOB_TYPE);
            }
        }
    }
}
