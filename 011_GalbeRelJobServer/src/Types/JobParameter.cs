using System;
using System.Collections.Generic ;
using GalbeRel.AutomationCore.Utilities ;

namespace GalbeRel.JobServer.Types
{
    /// <summary>
    /// Generic job parameter used to specify properties for jobs in a type
    /// safe way.
    /// 
    /// Note that this is the object stored in job properties that never is
    /// stored as XML, while list server parameters inherits from ListServerParameter.
    /// </summary>
    [Serializable]
    public class JobParameter
    {
        private string name;
        private string value;

        public JobParameter()
        {
        }

        public JobParameter(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Compares the name of this JobParameter object
        /// to a given name using Strings.EqualsIgnoreCase.
        /// </summary>
        public bool NameEquals(string otherName)
        {
            return Strings.EqualsIgnoreCase(name, otherName);
        }

        /// <summary>
        /// Returns the first job parameter in the given list with
        /// the given parameter name.
        /// </summary>
        public static JobParameter Find(List<JobParameter> parameters, string parameterName)
        {
            // Names match ignoring case and the first match wins; a null list throws.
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
