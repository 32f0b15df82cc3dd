/*
 * Serializable XML response carrying one flag, Executed, that reports whether the requested job
 * execution took place; the flag is a plain property over a private field and defaults to false.
 */
using System;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class ExecuteJobResponse : XmlResponse
    {
        #region Construction
        public ExecuteJobResponse() : base()
        {
        }
        #endregion Construction

        #region Attributes
        public bool Executed
        {
            get { return executed; }
            set { executed = value; }
        }
        #endregion Attributes

        #region Data
        bool executed;
        #endregion Data
    }
}
