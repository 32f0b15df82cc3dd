/*
 * Serializable result of adding a job server to the manager: whether it was added, its registered
 * host and port, and its connection state.
 */
using System;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.ServerManager
{
    [Serializable]
    public class AddJobServerResult
    {
        #region Construction and Destruction

        /// <summary>
        /// These defaults describe a failed add: not added, no name, port -1 and Unknown state.
        /// </summary>
        public AddJobServerResult()
        {
            wasAdded = false;
            registeredPort = -1;
            connectionState = ConnectionState.Unknown;
        }

        /// <summary>
        /// Host and port come from the status's message endpoint. When it has none, RegisteredName
        /// stays null and RegisteredPort stays 0, not -1 as in the default constructor.
        /// </summary>
        public AddJobServerResult(bool wasAdded, JobServerStatus jobServerStatus)
        {
            this.wasAdded = wasAdded;

            MessageEndPoint endPoint = jobServerStatus.MessageEndPoint;

            if (endPoint != null)
            {
                registeredName = endPoint.Hostname;
                registeredPort = endPoint.Port;
            }

            connectionState = jobServerStatus.ConnectionState;
        }

        #endregion

        #region Properties

        public bool WasAdded
        {
            get
            {
                return wasAdded;
            }
            set
            {
                wasAdded = value;
            }
        }

        public string RegisteredName
        {
            get
            {
                return registeredName;
            }
            set
            {
                registeredName = value;
            }
        }

        public int RegisteredPort
        {
            get
            {
                return registeredPort;
            }
            set
            {
                registeredPort = value;
            }
        }

		public ConnectionState ConnectionState
		{
			get
			{
				return connectionState;
			}
			set
			{
				connectionState = value;
			}
		}

        #endregion

        #region Attributes

        private bool wasAdded;
        private string registeredName;
        /// <summary>
        /// The value -1 marks a result built by the default constructor.
        /// </summary>
        private int registeredPort;
		private ConnectionState connectionState;

        #endregion
    }
}
