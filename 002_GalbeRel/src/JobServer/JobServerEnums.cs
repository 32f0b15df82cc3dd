/*
 * Helper functions for the JobStatus, ConnectionState and ErrorCode enums: deciding whether a job
 * status is final, parsing enum names back to values, and producing labels for display.
 */
using System;

namespace GalbeRel.JobServer {

	public static class JobServerEnums {

		#region JobStatus
		/// <summary>
		/// True only for Finished, FailedToStart, Killed and Failed. Every other value, including
		/// any value not listed, falls to default and counts as not finalized.
		/// </summary>
		public static bool IsFinalizedState(JobStatus jobStatus) {
			switch (jobStatus) {
				case JobStatus.Finished:
				case JobStatus.FailedToStart:
				case JobStatus.Killed:
				case JobStatus.Failed:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Walks the numeric range from Initializing to TransferringResult and compares each
		/// value's name with str, case-sensitively. Values outside that range can never be
		/// returned. For example, "Running" gives JobStatus.Running, while "running", null or any
		/// unknown name throws ApplicationException.
		/// </summary>
		public static JobStatus JobStatusFromString(string str) {
			for (JobStatus type = JobStatus.Initializing; type <= JobStatus.TransferringResult; ++type) {
				if (type.ToString().Equals(str)) {
					return type;
				}
			}
			throw new ApplicationException("Unknown JobStatus "+str);
		}
		#endregion

		#region ConnectionState
		/// <summary>
		/// Same lookup over the range Unknown to Incompatible. A name that doesn't match exactly
		/// throws.
		/// </summary>
		public static ConnectionState ConnectionStateFromString(string str) {
			for (ConnectionState type = ConnectionState.Unknown; type <= ConnectionState.Incompatible; ++type) {
				if (type.ToString().Equals(str)) {
					return type;
				}
			}
			throw new ApplicationException("Unknown ConnectionState "+str);
		}
		#endregion

		#region ErrorCode
		/// <summary>
		/// Same lookup over the range NoError to NoFreeJobServer. Unmatched input throws.
		/// </summary>
		public static ErrorCode ErrorCodeFromString(string str) {
			for (ErrorCode type = ErrorCode.NoError; type <= ErrorCode.NoFreeJobServer; ++type) {
				if (type.ToString().Equals(str)) {
					return type;
				}
			}
			throw new ApplicationException("Unknown ErrorCode "+str);
		}
		#endregion

		#region DisplayString
		/// <summary>
		/// Values without a case here fall back to their enum name.
		/// </summary>
		public static string DisplayString(JobStatus type) {
			switch (type) {
				case JobStatus.Initializing:
					return "Initializing";
				case JobStatus.ReadyForExecution:
					return "Ready For Execution";
				case JobStatus.Starting:
					return "Starting";
				case JobStatus.Running:
					return "Running";
				case JobStatus.Finished:
					return "Finished";
				case JobStatus.FailedToStart:
					return "Failed to start";
				case JobStatus.Killed:
					return "Killed";
				case JobStatus.Failed:
					return "Execution failed";
				case JobStatus.TransferringResult:
					return "Transferring result";
				default:
					return type.ToString();
			}
		}

		public static string DisplayString(ConnectionState state) {
			switch (state) {
				case ConnectionState.Unknown:
					// Unknown is shown as an ongoing connection attempt rather than as an error.
					return "Connecting...";
				case ConnectionState.Available:
					return "Available";
				case ConnectionState.UnresolvableHost:
					return "Unresolvable Host";
				case ConnectionState.MachineOffline:
					return "Machine Offline";
				case ConnectionState.ServiceOffline:
					return "Service Offline";
				case ConnectionState.Incompatible:
					return "Service Incompatible";
				default:
					return state.ToString();
			}
		}
		#endregion
	}
}
