/*
 * Base for XML-serialized configurations, deriving the config file base name and the serializer
 * from the runtime subclass type.
 */
using System;
using System.Xml.Serialization;

namespace GalbeRel.AutomationCore.Configuration
{
	public abstract class AbstractConfiguration : IConfiguration
	{
		public string ConfigFileBasename
		{
			get { return this.GetType().Name; }
		}

		public XmlSerializer CreateXmlSerializer()
		{
			return new XmlSerializer(this.GetType());
		}

		public abstract bool Update(Version fromVersion);
	}
}
