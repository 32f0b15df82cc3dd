/*
 * Reads a job's index.xml to get the job type, version and parameters, and the names of its start
 * script, script directory and data directory. Instances come from a chain of CreateInstance
 * overloads that start from a directory, a file, a loaded document or a zip archive. Every one of
 * these paths yields null when no document could be loaded. The wrapper only queries the loaded
 * JobIndexXmlDocument and never writes to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer
{
    public class JobIndexXml
    {
        public static string INDEX_XML_NAME = "index.xml";

        public static string SCRIPT_DIRECTORY_TAG = "scriptdirectory";
        public static string DATA_DIRECTORY_TAG = "datadirectory";
        public static string MACRO_DIRECTORY_TAG = "macrodirectory";
        public static string STARTSCRIPT_TAG = "startscript";
     
        protected JobIndexXml(JobIndexXmlDocument indexXmlDocument)
        {
            this.indexXmlDocument = indexXmlDocument;
        }

        /// <summary>
        /// A null document gives null, so callers of every overload get null when index.xml is
        /// missing or unreadable.
        /// </summary>
        public static JobIndexXml CreateInstance(JobIndexXmlDocument indexXmlDocument)
        {
            if (indexXmlDocument == null)
            {
                return null;
            }

            return new JobIndexXml(indexXmlDocument);
        }


        public static JobIndexXml CreateInstance(FileInfo indexXmlFile)
        {
            JobIndexXmlDocument indexXmlDocument = JobIndexXmlDocument.CreateInstance(indexXmlFile);

            return CreateInstance(indexXmlDocument);
        }

        /// <summary>
        /// Looks for index.xml directly inside the given directory.
        /// </summary>
        public static JobIndexXml CreateInstance(DirectoryInfo jobInputDirectory)
        {
            FileInfo indexXmlFile = FileUtilities.FileInfo(jobInputDirectory, INDEX_XML_NAME);

            return CreateInstance(indexXmlFile);
        }

        /// <summary>Creates a JobIndexXml instance, if the archive contains an index.xml file.</summary>
        public static JobIndexXml CreateInstanceFromArchive(FileInfo jobInputFile)
        {
            // The archive is unzipped into a fresh temp directory, which the finally block deletes
            // on every path. This works because the XmlDocument is already loaded into memory by
            // then. A failed unzip, or an archive without index.xml, gives null.
            DirectoryInfo tempDirectory = null;
            try
            {
                tempDirectory = FileUtilities.CreateTempDirectory();

                if (!ZipUtilities.Unzip(jobInputFile, tempDirectory))
                {
                    return null;
                }

                return CreateInstance(tempDirectory);
            }
            finally
            {
                FileUtilities.DeleteDirectory(tempDirectory);
            }
        }

		public JobIndexXmlDocument Document
		{
			get
			{
				return indexXmlDocument;
			}
		}

        public string GetJobParameter(string key)
        {
            return GetJobParameter(key, null);
        }

        public string GetJobParameter(string key, string defaultValue)
        {
            if (indexXmlDocument == null)
            {
                return defaultValue;
            }

            string xpath = string.Format("/job/parameters/parameter[@key='{0}']", key);
            XmlElement node = indexXmlDocument.SelectSingleNode(xpath) as XmlElement;
            return node != null ? node.InnerText : defaultValue;
        }

        /// <summary>
        /// Collects every /job/parameters/parameter element in document order as key/value pairs;
        /// without a document the list is empty, never null.
        /// </summary>
        public List<JobParameter> GetJobParameters()
        {
            List<JobParameter> jobParameters = new List<JobParameter>();
            if (indexXmlDocument != null)
            {
                XmlNodeList nodeList = indexXmlDocument.SelectNodes("/job/parameters/parameter");
                if (nodeList != null)
                {
                    foreach (XmlNode node in nodeList)
                    {
                        XmlElement element = node as XmlElement;
                        string key = element.GetAttribute("key", "");
                        string val = element.InnerText;

                        if (key != null && val != null)
                        {
                            jobParameters.Add(new JobParameter(key, val));
                        }
                    }
                }
            }

            return jobParameters;
        }

        public string JobType
        {
            get
            {
                XmlAttribute attribute = indexXmlDocument.SelectSingleNode("/job/@type") as XmlAttribute;
                return attribute == null ? null : attribute.Value;
            }
        }

        public Version Version
        {
            get
            {
                try
                {
                    XmlAttribute attribute = indexXmlDocument.SelectSingleNode("/job/@version") as XmlAttribute;
                    if (attribute != null)
                    {
                        return new Version(attribute.Value);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e.ToString());
                }

                // default
                return new Version(15, 0);
            }
        }

        /// <summary>
        /// Element names are resolved relative to the root, so startscript means /job/startscript
        /// when the root is job.
        /// </summary>
        public string StartupScriptName
        {
            get
            {
                return indexXmlDocument.GetElementText(STARTSCRIPT_TAG);
            }
        }

		/// <summary>
		/// The scriptdirectory element wins; only when it is absent is the macrodirectory element
		/// used, with a warning.
		/// </summary>
		public string ScriptDirectoryName
		{
			get
			{
                string dirName = indexXmlDocument.GetElementText(SCRIPT_DIRECTORY_TAG);
                if (dirName == null)
                {
                    dirName = indexXmlDocument.GetElementText(MACRO_DIRECTORY_TAG);
                    if (dirName != null)
                    {
                        Logger.Warning("Legacy index.xml found");
                    }
                }
                return dirName;
			}
		}

        public string DataDirectoryName
        {
            get
            {
                return indexXmlDocument.GetElementText(DATA_DIRECTORY_TAG);
            }
        }

        #region Attributes

        /// <summary>
        /// The loaded document; it is never null for instances built by CreateInstance.
        /// </summary>
        private JobIndexXmlDocument indexXmlDocument;

        #endregion
    }
}
