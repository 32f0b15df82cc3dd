using System;
using System.IO;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Persistence;

namespace GalbeRel.AutomationCore.Configuration
{
	/// <summary>
	/// Reads and writes XML configuration files kept per version in one directory.
	/// </summary>
	public class ConfigurationManager
	{
		private DirectoryInfo configDirectory;
		private Version currentVersion;
		
		public ConfigurationManager( DirectoryInfo configDirectory, Version currentVersion )
		{
			this.configDirectory = configDirectory;
			this.currentVersion = currentVersion;
		}

		public DirectoryInfo ConfigDirectory
		{
			get { return configDirectory; }
		}
		
		public Version CurrentVersion
		{
			get { return currentVersion; }
		}

		///<summary>Store configuration to config directory, with version <code>CurrentVersion</code>.</summary>
		public void Store( IConfiguration configuration )
		{
			// Resolving the file can first copy an older version's file to this version's name,
			// which is then overwritten.
			FileInfo configFile = GetConfigurationFile( configuration.ConfigFileBasename );
			Serialize( configuration, configFile ); 
		}
			
		///<summary>
		/// Returns a configuration file with the specified version, falls back to the most recent
		/// configuration file if not found.
		///</summary>
		public FileInfo GetConfigurationFile( String configFileBasename )
		{
			// Building the finder copies an older file to the requested version's name when none
			// exists, so this lookup can write to the directory.
			ConfigurationFileFinder finder = new ConfigurationFileFinder( configDirectory, configFileBasename, currentVersion );
			return finder.ConfigFile.FileInfo;
		}

		///<summary>
		/// Get configuration from config directory.
		/// Look for most recent config file starting with specified version number.
		/// If not found, create a new default configuration and store it.
		/// Eventually updates configuration if version doesn't match specified version.
		/// </summary>
		public T GetConfiguration<T>( String configFileBasename ) where T : IConfiguration
		{
			// By default, create non-existent configs and store them
			return GetConfiguration<T>( configFileBasename, true, true );
		}

		///<summary>
		/// Get configuration from config directory.
		/// Look for most recent config file starting with specified version number.
		/// If not found, create a new default configuration only if <code>createDefault</code> is true.
		/// If <code>createDefault</code> is true and <code>store</code> is true, store config, eventually update.
		/// </summary>
		public T GetConfiguration<T>( String configFileBasename, bool createDefault, bool store) where T : IConfiguration
		{
			return GetConfiguration<T>( configFileBasename, createDefault, store, currentVersion);
		}

		///<summary>
		/// Get configuration from config directory with specified version.
		/// If not found, create a new default configuration  only if <code>createDefault</code> is true.
		/// If <code>createDefault</code> is true and <code>store</code> is true, store config, eventually update.
		/// </summary>
		public T GetConfiguration<T>( String configFileBasename, bool createDefault, bool store, Version version) where T : IConfiguration
		{
			try
			{
				ConfigurationFileFinder finder = new ConfigurationFileFinder( configDirectory, configFileBasename, version );

				FileInfo configFile = finder.ConfigFile.FileInfo;
				T configuration = ReadConfiguration<T>( configFile );
				bool unreadable = configuration == null && configFile.Exists;
				Version originalVersion = null;
				bool configNeedsUpdate = false; 
				
				// A missing file and an unreadable one both read as null. In either case a default
				// replaces it; with store set only a missing file is written, an unreadable one is kept.
				if ( configuration == null && createDefault == true )
				{
					Logger.Information( "Creating new default configuration " + configFile.FullName );
					configuration = (T) Activator.CreateInstance(typeof(T));
					configNeedsUpdate = true;
				}
				else
				{
					Logger.Information( "Using configuration " + configFile.FullName );
					// originalVersion stays null when the file for the requested version already
					// existed. Update gets an older version only after a copy.
					if ( finder.OriginalFile != null && finder.ConfigFile.CompareVersion( finder.OriginalFile.Version) != 0 )
					{
						originalVersion = finder.OriginalFile.Version;
					}
				}

				// Fresh defaults also go through Update(null). A true result marks the
				// configuration for writing.
				if ( configuration != null && configuration.Update(originalVersion) )
				{
					configNeedsUpdate = true;
				}

				if ( configNeedsUpdate )
				{
					// With store false, defaults and updates stay in memory only.
					if ( store && !unreadable )
					{
						Serialize( configuration, configFile ); 
					}
				}
				
				return configuration;
			}
			catch( Exception e )
			{
				// Any failure, including an error copying the older file, is logged and returns
				// default(T).
				Logger.Error( e );
				return default(T);
			}
		}

		/// <summary>
		/// Resolves the file for a version: the exact file if it exists, otherwise a copy of the
		/// one FindLatest returns, placed under the exact name.
		/// </summary>
		private class ConfigurationFileFinder
		{
			private VersionedFile configFile;
			private VersionedFile originalFile;

			internal ConfigurationFileFinder( DirectoryInfo configDirectory, String configFileBasename, Version version )
			{
				this.configFile = VersionedFile.CreateInstance( configDirectory, configFileBasename, version);
				if ( configFile.Exists )
				{
					// Same file for both, so no version change is reported.
					this.originalFile = configFile;
					return;
				}
				
				// No configFile, try to find most recent one		
				originalFile = VersionedFile.FindLatest( configDirectory, configFileBasename, version );
				if ( originalFile != null )
				{
					Logger.Information( "Copying " + originalFile.Filename + " to " + configFile.Filename );
					// CopyTo does not overwrite; the target was just shown not to exist. With no
					// older file, ConfigFile stays missing and the caller decides whether to
					// create a default.
					originalFile.FileInfo.CopyTo( configFile.FileInfo.FullName );
				}
			}

			internal VersionedFile ConfigFile
			{
				get { return configFile; }
			}
		
			internal VersionedFile OriginalFile
			{
				get { return originalFile; }
			}
		}

		private static bool Serialize( IConfiguration configuration, FileInfo file )
		{
			try
			{
				XmlSerializer serializer = configuration.CreateXmlSerializer();
				XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
				// The empty prefix map keeps xsi/xsd declarations out of the written file.
				namespaces.Add( "", "" );

				Logger.Information( "Writing configuration file " + file.FullName );
				// FileMode.Create truncates an existing file before writing.
				using ( FileStream fileStream = new FileStream( file.FullName, FileMode.Create ) )
				{
					serializer.Serialize( fileStream, configuration, namespaces );
					return true;
				}
			}
			catch( Exception e )
			{
				Logger.Error( e.ToString() );
				return false;
			}        
		}

		private static T ReadConfiguration<T>( FileInfo file) where T : IConfiguration
		{
			// Returning default here gives the same result as a parse failure below.
			if ( !file.Exists )
			{
				// no config file, the caller may create a default configuration
				return default(T);
			}

			try
			{
				using ( FileStream fileStream = new FileStream( file.FullName, FileMode.Open, FileAccess.Read ) )
				{
                    // The instance is created only to obtain its serializer, so T needs a public
                    // parameterless constructor.
                    T dummy = (T)Activator.CreateInstance(typeof(T));
                    XmlSerializer serializer = dummy.CreateXmlSerializer();
					return (T) serializer.Deserialize( fileStream );
				}
			}
			catch ( Exception e )
			{
				Logger.Error( e.ToString() );
				return default(T);
			}        
		}
	}
}
