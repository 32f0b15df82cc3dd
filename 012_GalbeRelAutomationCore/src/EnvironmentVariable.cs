/*
 * Serializable key/value pair whose properties map to the XML attributes key and value; the empty
 * constructor lets XmlSerializer build it, leaving both null until set.
 */
using System;

using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore
{
    [Serializable]
    public class EnvironmentVariable
    {
        private string key;
        private string value;

        public EnvironmentVariable()
        {
        }

        public EnvironmentVariable(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        [System.Xml.Serialization.XmlAttribute("key")]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        [System.Xml.Serialization.XmlAttribute("value")]
        public string Value
        {
            // this.value is needed because the setter's implicit value parameter shadows the
            // field.
            get { return this.value; }
            set { this.value = value; }
        }
    }
}
