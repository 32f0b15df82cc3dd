/*
 * Holds an application's name and version for XML. The Version property is read-only and ignored
 * by the serializer, so XML carries the version only through VersionString.
 */
using System;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore
{
	[Serializable]
	public class ApplicationInfo
	{
        private string name;
        private Version version;

        public ApplicationInfo()
		{
		}

		public ApplicationInfo(string name, Version version)
		{
			this.name = name;
			this.version = version;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string VersionString
		{
			get 
            { 
				return version == null ? null : version.ToString();	
            }
			set
			{
				// Any value that cannot be parsed, null included, is logged and replaced by
				// 1.0.0.0. For example "2.1" becomes version 2.1, but "abc" becomes 1.0.0.0.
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
