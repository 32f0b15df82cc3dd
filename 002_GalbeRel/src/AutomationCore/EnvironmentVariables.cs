/*
 * Key and value pair that XmlSerializer writes as two attributes named key and value, plus a list
 * type that holds such pairs. XmlSerializer needs the parameterless constructors to create
 * instances while reading. Nothing here checks keys for null or for duplicates within a list.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml.Serialization;

namespace GalbeRel.AutomationCore
{
	[Serializable]
	public class EnvironmentVariable
	{
		// Constructors ///////////////////////////////////////////////////////

		public EnvironmentVariable()
		{

		}

		public EnvironmentVariable(string key, string value)
		{
			this.key   = key;
			this.value = value;
		}

		// Properties /////////////////////////////////////////////////////////

		[XmlAttribute("key")]
		public string Key
		{
			get { return key; }
			set { key = value; }
		}

		[XmlAttribute("value")]
		public string Value
		{
			// There is no value parameter in a getter, so this returns the field.
			get { return value; }
			// Inside a setter, value is the incoming parameter, so the field has to be qualified
			// with this.
			set { this.value = value; }
		}

		// Member variables ///////////////////////////////////////////////////

		private string key;

		private string value;
	}

	public class EnvironmentVariables : List<EnvironmentVariable>
	{
		// Constructor ////////////////////////////////////////////////////////

		public EnvironmentVariables()
		{
		}
	}
}
