/*
 * Name/value pair attached to a job. Names compare case-insensitively, and the static Find returns
 * the first parameter in a list whose name matches.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Standalone;

namespace GalbeRel.JobServer.Types
{
    /// <summary>
    /// A parameter associated with a <see cref="Job"/>.
    /// </summary>
    [Serializable]
    public class JobParameter
    {
        private string name;
        private string value;

        /// <summary>
        /// Parameterless constructor for <see cref="System.Xml.Serialization.XmlSerializer"/>.
        /// </summary>
        public JobParameter()
        {
        }

        /// <summary>
        /// Constructor taking all properties.
        /// </summary>
        public JobParameter(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// In the getter, value means the field. In the setter, value means the implicit parameter,
        /// so the field must be reached through this.value.
        /// </summary>
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public bool NameEquals(string otherName)
        {
            // Case-insensitive, so "Mode" matches "MODE".
            return Strings.EqualsIgnoreCase(name, otherName);
        }

        /// <summary>
        /// Scans in list order and returns the first match, so with duplicate names the earlier
        /// entry wins. Returns null when nothing matches. A null list throws at the foreach.
        /// </summary>
        public static JobParameter Find(List<JobParameter> parameters, string parameterName)
        {
            foreach (JobParameter parameter in parameters)
            {
                if (parameter.NameEquals(parameterName))
                {
                    return parameter;
                }
            }
            return null;
        }
    }
}
