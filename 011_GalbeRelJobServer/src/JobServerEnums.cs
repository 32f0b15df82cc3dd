/*
 * Classifies and converts the job server's status, connection-state and error-code enums.
 * IsFinalizedState separates terminal job states from in-progress ones. The FromString methods
 * turn a name back into an enum value by walking a fixed integer range and comparing each value's
 * ToString result. The DisplayString overloads produce readable labels. All members are static and
 * share no state.
 */
using System;

namespace GalbeRel.JobServer
{
    public static class JobServerEnums
    {
        #region High-level utilities

        public static bool IsFinalizedState(JobStatus jobStatus)
        {
            // Finished, FailedToStart, Killed and Failed count as final. Every other value returns
            // false, including Running and TransferringResult, so a job that is still transferring
            // its result is not yet final.
            switch (jobStatus)
            {
                case JobStatus.Finished:
                case JobStatus.FailedToStart:
                case JobStatus.Killed:
                case JobStatus.Failed:
                    return true;
                default:
                    return false;
            }
        }

        #endregion High-level utilities

        #region Low-level utilities

		#region From String

		public static JobStatus JobStatusFromString(String str)
        {
            // Steps through values from Initializing while the integer value stays at or below 8,
            // so a name outside that range is never matched. The comparison is exact and
            // case-sensitive: "Running" returns JobStatus.Running, while "running" or null falls
            // through to the exception.
            for (JobStatus i = JobStatus.Initializing; (int) i <= 8; i++)
            {
                if (i.ToString().Equals(str))
                {
                    return i;
                }
            }

            throw new ApplicationException("Unknown JobStatus " + str);
        }

		//------------------------------------------------------------

		public static ConnectionState ConnectionStateFromString(String str)
		{
			// Uses the same scan as for JobStatus, bounded at integer value 5. An unmatched or
			// null string throws.
			for (ConnectionState state = ConnectionState.Unknown; (int) state <= 5; state++)
			{
				if (state.ToString().Equals(str))
				{
					return state;
				}
			}

			throw new ApplicationException("Unknown ConnectionState " + str);
		}

		//------------------------------------------------------------

		public static ErrorCode ErrorCodeFromString(String str)
		{
			// Bounded at integer value 15, so any ErrorCode whose integer value is above that
			// bound is never matched and its name throws like an unknown one.
			for (ErrorCode errorCode = ErrorCode.NoError; (int) errorCode <= 15; errorCode++)
			{
				if (errorCode.ToString().Equals(str))
				{
					return errorCode;
				}
			}

			throw new ApplicationException("Unknown ErrorCode " + str);
		}

		#endregion From String

		#region Nicely formatted

        //--------------------------------------------------------

        public static string DisplayString(JobStatus type)
        {
            // Labels differ from member names only where words are spaced or reworded; for
            // example, Failed reads "Execution failed". Any value without a case, such as an
            // undefined integer cast to JobStatus, falls back to its ToString text.
            switch (type)
            {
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

        //--------------------------------------------------------

        public static string DisplayString(ConnectionState state)
        {
            switch (state)
            {
                case ConnectionState.Unknown:
                    // Unknown is not shown as "Unknown" but as an attempt in progress, labelled
                    // "Connecting...".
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

        #endregion Nicely formatted

        #endregion Low-level utilities
    }
}
