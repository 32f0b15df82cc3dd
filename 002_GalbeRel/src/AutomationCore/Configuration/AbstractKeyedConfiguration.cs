/*
 * Adds a string key to a configuration; XmlIgnore keeps the key out of the XML, so it is neither
 * written nor read back.
 */
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Collections;

namespace GalbeRel.AutomationCore.Configuration
{
	public abstract class AbstractKeyedConfiguration : AbstractConfiguration, IKeyedObject<string>
	{
		private string key;

		public AbstractKeyedConfiguration(string key)
		{
			this.key = key;
		}

		[XmlIgnore]
		public string Key
		{
			get { return key; }
			set { key = value; }
		}
	}
}
