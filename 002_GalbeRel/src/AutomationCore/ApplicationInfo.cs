/*
 * Holds an application's name and version in an XML-serializable form. The Version is kept
 * privately and reaches the serializer only as a string through VersionString. The Version
 * property itself is read-only and marked XmlIgnore.
 */
using System;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore
{
    /// <summary>
    /// An object describing information about the running application.
    /// </summary>
    [Serializable()]
    public class ApplicationInfo
    {
        #region Constructor, Attributes etc.

        public ApplicationInfo()
        {
        }

        public ApplicationInfo(string name, Version version) 
        { 
            this.name = name; 
            this.version = version; 
        } 

        #endregion Constructor, Attributes etc.

        private string name;
        private Version version;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string VersionString
        {
            get { return version != null ? version.ToString() : null; }
            set
            {
                try
                {
                    version = new Version(value);
                }
                catch
                {
                    Logger.Error("Can't create Version object from " + value);
                    version = new Version("1.0.0.0");
                }
            }
        }

        [XmlIgnore]
        public Version Version
        {
            get { return version; }
        }
    }
}
