/*
 * Response message that carries a list of file transfer connection strings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class GetFileTransferConnectionsResponse : XmlResponse
    {
        private List<string> connectionList;

        public GetFileTransferConnectionsResponse()
        {
            // Starts empty, so the property is never null unless a caller assigns null.
            connectionList = new List<string>();
        }

        /// <summary>
        /// Each string is serialized as an XML element named "Connection".
        /// </summary>
        [XmlArrayItem(typeof(string), ElementName = "Connection")]
        public List<string> ConnectionList
        {
            get { return connectionList; }
            set { connectionList = value; }
        }
    }
}
