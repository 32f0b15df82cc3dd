using System;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Persistence;

namespace GalbeRel.AutomationCore.Configuration
{
	/// <summary>
	/// Implemented by configurations that can be saved and loaded and 
	/// updated from one version to another.
	/// </summary>
	public interface IConfiguration
	{
		/// <summary>
		/// Returns the base filename used to load the configuration.
		/// </summary>
		string ConfigFileBasename {get;}

		/// <summary>
		/// Creates the XMLSerializer to be used to serialize the configuration class. 
		/// </summary>
		/// <returns>An instance of the XmlSerializer to be used with this configuration.</returns>
		XmlSerializer CreateXmlSerializer();

		/// <summary>
		/// Updates the configuration from one version to another.
		/// </summary>
		/// <param name="fromVersion">The version to update the configuration from.</param>
		/// <returns>Whether the config successfully updated from a prior version. True is also returned
		/// if there is no update method, so a config file determined to be an older version will still
		/// be overridden.</returns>
		bool Update(Version fromVersion);
	}
}
