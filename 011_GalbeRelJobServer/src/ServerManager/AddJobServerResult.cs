/*
 * Serializable result of registering a job server: whether it was added, the host name and port it
 * was registered under, and its connection state. The parameterless constructor sets port -1 and
 * state Unknown to mean nothing was registered. The second constructor copies host and port from
 * the status's endpoint when one exists.
 */
using System;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer.ServerManager
{
   [Serializable]
   public class AddJobServerResult
   {
      private bool wasAdded;
      private string registeredName;
      private int registeredPort;
      private ConnectionState connectionState;

      public AddJobServerResult()
      {
         wasAdded = false;
         registeredPort = -1;
         connectionState = ConnectionState.Unknown;
      }

      public AddJobServerResult(bool wasAdded, JobServerStatus jobServerStatus)
      {
         this.wasAdded = wasAdded;
         MessageEndPoint messageEndPoint = jobServerStatus.MessageEndPoint;
         // Without an endpoint, the name stays null and the port stays 0, not the -1 that the
         // parameterless constructor uses.
         if (messageEndPoint != null)
         {
            registeredName = messageEndPoint.Hostname;
            registeredPort = messageEndPoint.Port;
         }
         connectionState = jobServerStatus.ConnectionState;
      }

      public bool WasAdded
      {
         get { return wasAdded; }
         set { wasAdded = value; }
      }

      public string RegisteredName
      {
         get { return registeredName; }
         set { registeredName = value; }
      }

      public int RegisteredPort
      {
         get { return registeredPort; }
         set { registeredPort = value; }
      }

      public ConnectionState ConnectionState
      {
         get { return connectionState; }
         set { connectionState = value; }
      }
   }
}
