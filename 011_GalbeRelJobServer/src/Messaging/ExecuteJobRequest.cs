/*
 * Carries a job id and an optional callback URI to a job server. When executed against an
 * IJobServer, it asks the server to run that job and stores the boolean outcome in the
 * ExecuteJobResponse.
 */
using System;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class ExecuteJobRequest: AbstractExecutableXmlRequest<IJobServer, ExecuteJobResponse>
	{
        private Guid guid;
        /// <summary>
        /// May be null: the proxy's one-argument ExecuteJob sends the request with no callback URI.
        /// </summary>
        private string callbackUri;

        public ExecuteJobRequest()
        {
        }

        public ExecuteJobRequest(Guid guid, string callbackUri)
        {
            this.guid = guid;
            this.callbackUri = callbackUri;
        }

        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        public string CallbackUri
        {
            get { return callbackUri; }
            set { callbackUri = value; }
        }

        protected override void DoExecute(IJobServer jobServer, ExecuteJobResponse response)
		{
            response.Executed = jobServer.ExecuteJob(guid, callbackUri);
		}
	}
}
