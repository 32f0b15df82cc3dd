/*
 * Pairs a job server status queued for registration with a flag saying whether its database record
 * should persist; both are fixed at construction.
 */
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.ServerManager
{
	internal class AddJobServerParameter
	{
		private JobServerStatus status;
		private bool persist;
		
		internal AddJobServerParameter(JobServerStatus status, bool persist)
		{
			this.status = status;
			this.persist = persist;
		}
		
		internal JobServerStatus Status
		{
			get { return status; }
		}
		
		internal bool Persist
		{
			get { return persist; }
		}
	}
}
