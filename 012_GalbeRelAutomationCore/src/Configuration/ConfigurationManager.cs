/*
 * Loads, upgrades and saves XML configuration objects kept as versioned files in one directory.
 * Each lookup builds a ConfigurationFileFinder, which resolves the file for the requested version
 * and, when that file is absent, copies a file located by VersionedFile.FindLatest into its place.
 * GetConfiguration then deserializes it with the serializer the configuration type supplies, falls
 * back to a new default instance when allowed, and lets the object's Update migrate from the
 * version it was copied from. It writes the object back when something changed. Failures are
 * logged rather than thrown: reads yield default(T) and writes report false.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Persistence;

namespace GalbeRel.AutomationCore.Configuration
{
    public class ConfigurationManager
    {
        private DirectoryInfo configDirectory;
        /// <summary>
        /// Target version for Store and for the GetConfiguration overloads that take no version;
        /// fixed at construction.
        /// </summary>
        private Version currentVersion;

        public ConfigurationManager(DirectoryInfo configDirectory, Version currentVersion)
        {
            this.configDirectory = configDirectory;
            this.currentVersion = currentVersion;
        }

        public DirectoryInfo ConfigDirectory
        {
            get
            {
                return configDirectory;
            }
        }

        public Version CurrentVersion
        {
            get
            {
                return currentVersion;
            }
        }

        /// <summary>
        /// Always writes to the file for currentVersion, and resolving that file may first copy an
        /// older version's file there, which Serialize then overwrites. The success flag from
        /// Serialize is dropped, so a failed write shows only in the log.
        /// </summary>
        public void Store(IConfiguration configuration)
        {
            FileInfo configFile = GetConfigurationFile(configuration.ConfigFileBasename);
            Serialize(configuration, configFile);
        }

        /// <summary>
        /// Not a pure lookup: building the finder copies the latest earlier file to the returned
        /// path when that path doesn't exist yet.
        /// </summary>
        public FileInfo GetConfigurationFile(String configFileBasename)
        {
            ConfigurationFileFinder finder = new ConfigurationFileFinder(configDirectory, configFileBasename, currentVersion);
            return finder.ConfigFile.FileInfo;
        }

        public T GetConfiguration<T>(String configFileBasename) where T : IConfiguration
        {
            return GetConfiguration<T>(configFileBasename, true, true);
        }

        public T GetConfiguration<T>(String configFileBasename, bool createDefault, bool store) where T : IConfiguration
        {
            return GetConfiguration<T>(configFileBasename, createDefault, store, currentVersion);
        }

        /// <summary>
        /// T is not constrained to new(), so a type without a public parameterless constructor
        /// fails in Activator.CreateInstance and ends in the catch, which returns default(T).
        /// </summary>
        public T GetConfiguration<T>(String configFileBasename, bool createDefault, bool store, Version version) where T : IConfiguration
        {
            try
            {
                ConfigurationFileFinder finder = new ConfigurationFileFinder(configDirectory, configFileBasename, version);

                FileInfo configFile = finder.ConfigFile.FileInfo;
                T configuration = ReadConfiguration<T>(configFile);
                // Computed before the default is substituted below, because afterwards
                // configuration is no longer null and a parse failure could not be told apart from
                // a missing file.
                bool unreadable = configuration == null && configFile.Exists;

                Version originalVersion = null;
                bool doStore = false;

                // A missing or unreadable file both give null here; with createDefault the
                // defaults are used, but only a missing file is stored, an unparseable one is kept.
                if (configuration == null && createDefault != false)
                {
                    Logging.Logger.Information("Creating new default configuration " + configFile.FullName);

                    configuration = (T)Activator.CreateInstance(typeof(T));
                    doStore = true;
                }
                else
                {
                    Logging.Logger.Information("Using configuration " + configFile.FullName);

                    // originalVersion stays null unless the finder found a source file whose
                    // version CompareVersion reports as different from the target, as when an
                    // older file was copied forward; Update then receives that older version to
                    // migrate from.
                    if (finder.OriginalFile != null)
                    {
                        if (finder.ConfigFile.CompareVersion(finder.OriginalFile.Version) != 0)
                        {
                            originalVersion = finder.OriginalFile.Version;
                        }
                    }
                }

                // Null here only when nothing was read and createDefault is false; that null is
                // returned as is, with no Update and no write.
                if (configuration != null)
                {
                    if (configuration.Update(originalVersion))
                    {
                        doStore = true;
                    }
                }

                if (doStore)
                {
                    if (store && !unreadable)
                    {
                        Serialize(configuration, configFile);
                    }
                }

                return configuration;
            }
            catch (Exception e)
            {
                // Covers failures such as a refused copy in the finder or an exception from
                // Update; for reference types the caller receives null.
                Logging.Logger.Error(e);
                return default(T);
            }
        }

        /// <summary>
        /// Resolves the target file for one base name and version and, when FindLatest returns a
        /// source, fills it by copying, remembering where the content came from.
        /// </summary>
        private class ConfigurationFileFinder
        {
            private VersionedFile configFile;
            private VersionedFile originalFile;

            internal ConfigurationFileFinder(DirectoryInfo configDirectory, String configFileBasename, Version version)
            {
                this.configFile = VersionedFile.CreateInstance(configDirectory, configFileBasename, version);

                if (configFile.Exists)
                {
                    // When the target already exists it is its own source, so GetConfiguration
                    // compares it against its own version.
                    originalFile = configFile;
                }
                else
                {
                    originalFile = VersionedFile.FindLatest(configDirectory, configFileBasename, version);
                    if (originalFile != null)
                    {
                        Logging.Logger.Information("Copying " + originalFile.Filename + " to " + configFile.Filename);
                        // CopyTo with only a path does not overwrite; if the target appears in
                        // between it throws, and the exception reaches GetConfiguration's catch.
                        originalFile.FileInfo.CopyTo(configFile.FileInfo.FullName);
                    }
                }
            }

            internal VersionedFile ConfigFile
            {
                get
                {
                    return configFile;
                }
            }

            internal VersionedFile OriginalFile
            {
                get
                {
                    return originalFile;
                }
            }
        }

        private static bool Serialize(IConfiguration configuration, FileInfo file)
        {
            try
            {
                XmlSerializer xmlSerializer = configuration.CreateXmlSerializer();

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops XmlSerializer from
                // emitting its default xsi and xsd namespace declarations on the root element.
                ns.Add("", "");

                Logging.Logger.Information("Writing configuration file " + file.FullName);
                using (FileStream stream = new FileStream(file.FullName, FileMode.Create))
                {
                    xmlSerializer.Serialize(stream, configuration, ns);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logging.Logger.Error(e.ToString());
                return false;
            }
        }

        private static T ReadConfiguration<T>(FileInfo file) where T : IConfiguration
        {
            // A missing file is a normal case and is not logged; parse errors below are.
            if (file.Exists == false)
            {
                return default(T);
            }

            try
            {
                using (FileStream reader = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                {
                    // A throwaway instance exists only to ask the type for its XmlSerializer; the
                    // returned object comes from Deserialize.
                    T tmp = (T)Activator.CreateInstance(typeof(T));

                    XmlSerializer xmlSerializer = tmp.CreateXmlSerializer();
                    return (T)xmlSerializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                Logging.Logger.Error(e.ToString());
                return default(T);
            }
        }
    }
}
