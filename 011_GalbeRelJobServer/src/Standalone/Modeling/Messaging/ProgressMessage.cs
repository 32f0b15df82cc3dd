using System;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    [Serializable]
    public class ProgressMessage : XmlMessage
    {
        private string text;
        private int percentage;

        public ProgressMessage() : base()
        {
            // Starts at -1, meaning undetermined, so a message that never sets Percentage is not
            // read as 0%.
            percentage = -1;
        }

        /// <summary>
        /// Gets or sets the text describing the current activity.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Gets or sets the percentage of work already done. This value is between 0 and 100 and
        /// -1 if undetermined.
        /// </summary>
        public int Percentage
        {
            // The range is not enforced; any int is stored.
            get { return percentage; }
            set { percentage = value; }
        }
    }
}
