/*
 * Base for configurations serialized as XML under their runtime type. The file basename and the
 * serializer both come from GetType(), so each subclass gets its own name and schema, and Update
 * migrates from an older version.
 */
using System;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Configuration
{
    public abstract class AbstractConfiguration : IConfiguration
    {
        public string ConfigFileBasename
        {
            get
            {
                return GetType().Name;
            }
        }

        public XmlSerializer CreateXmlSerializer()
        {
            return new XmlSerializer(GetType());
        }

        public abstract bool Update(Version fromVersion);
    }
}
