/*
 * Reads the description of a job from its index.xml. The factory overloads chain from an unzipped
 * input archive or a directory, to the index.xml file, to a parsed JobIndexXmlDocument, and they
 * return null wherever that document cannot be obtained. The accessors then query fixed paths in
 * it: keyed parameters under /job/parameters, type and version attributes on the /job root, and
 * direct child elements of the root that name the start script and the script and data
 * directories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.JobServer.Types;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer {
    public class JobIndexXml {
        public static string INDEX_XML_NAME = "index.xml";
        public static string SCRIPT_DIRECTORY_TAG = "scriptdirectory";
        public static string DATA_DIRECTORY_TAG = "datadirectory";
        public static string MACRO_DIRECTORY_TAG = "macrodirectory";
        public static string STARTSCRIPT_TAG = "startscript";

		private JobIndexXmlDocument indexXmlDocument;

		protected JobIndexXml(
			JobIndexXmlDocument indexXmlDocument) {
			this.indexXmlDocument = indexXmlDocument;
		}

        public static JobIndexXml CreateInstance(JobIndexXmlDocument indexXmlDocument) {
            // A missing or unparsable file surfaces here as a null JobIndexXml rather than as an
            // instance with no document.
            if (indexXmlDocument == null) {
                return null;
            }
            
			return new JobIndexXml(indexXmlDocument);
        }
        
        public static JobIndexXml CreateInstance(FileInfo indexXmlFile) {
            JobIndexXmlDocument indexXmlDocument = JobIndexXmlDocument.CreateInstance(indexXmlFile);
			return CreateInstance(indexXmlDocument);
        }
		
        public static JobIndexXml CreateInstance(DirectoryInfo jobInputDirectory) {
            FileInfo indexXmlFile = FileUtilities.FileInfo(jobInputDirectory, INDEX_XML_NAME);
			return CreateInstance(indexXmlFile);
        }
			
		public static JobIndexXml CreateInstanceFromArchive(FileInfo jobInputFile) {
            DirectoryInfo workingDirectory = null;
            
			try {
                // The archive is expanded into a fresh temporary directory that the finally block
                // removes. The document stays usable afterwards because XmlDocument.Load reads the
                // file fully into memory.
                workingDirectory = FileUtilities.CreateTempDirectory();

				if (!ZipUtilities.Unzip(
						jobInputFile,
						workingDirectory)) {
						
					// A failed unzip returns null, and the finally block still runs and deletes
					// the temporary directory.
					return null;
				}

				return CreateInstance(workingDirectory);
			} finally {
                // all temporary files...are deleted again, as well as job directory
                FileUtilities.DeleteDirectory(workingDirectory);
			}
		}
        
        public JobIndexXmlDocument Document {
            get {
                return indexXmlDocument;
            }
        }
		
		public string GetJobParameter(string key) {
			return GetJobParameter(key, null);
		}
        
		public string GetJobParameter(string key, string defaultValue) {
			if (indexXmlDocument == null) {
				return defaultValue;
			}
				
			// The key is placed into the XPath text as it stands, e.g. key timeout gives
			// /job/parameters/parameter[@key='timeout'], and the first matching element wins.
			string xpathQuery = string.Format("/job/parameters/parameter[@key='{0}']", key);
				
			XmlElement parameterElement = indexXmlDocument
				.SelectSingleNode(xpathQuery) as XmlElement;
            
            if (parameterElement == null) {
				return defaultValue;
            }
				
            return parameterElement.InnerText;
        }
        
        public List<JobParameter> GetJobParameters() {
            List<JobParameter> resultList = new List<JobParameter>();

            if (indexXmlDocument != null) {
                XmlNodeList nodeList = indexXmlDocument.SelectNodes(
                    "/job/parameters/parameter");
                
                if (nodeList != null) {
                    foreach (XmlNode node in nodeList) {
                        XmlElement element = node as XmlElement;
                        
                        // GetAttribute returns an empty string, not null, when the key attribute
                        // is absent, so such parameters are still added with an empty name.
                        string name = element.GetAttribute("key", "");
                        string value = element.InnerText;
                        
                        if (name != null && value != null) {
                            resultList.Add(
                                new JobParameter(name, value));
                        }
                    }
                }
            }

            return resultList;
        }

        public string JobType {
			get {
				// Null when the root element carries no type attribute.
				XmlAttribute jobTypeAttribute = indexXmlDocument.SelectSingleNode("/job/@type") as XmlAttribute;
                
                if (jobTypeAttribute == null) {
                    return null;
                }
	
                return jobTypeAttribute.Value;
			}
		}
		
		public Version Version {
			get {
				try {
					XmlAttribute versionAttribute = indexXmlDocument.SelectSingleNode("/job/@version") as XmlAttribute;
                    
                    if (versionAttribute != null) {
						return new Version(versionAttribute.Value);
					}
                } catch (Exception x) {
					Logger.Error(x.ToString());
                }
						
				// A missing attribute and one that Version cannot parse, such as abc, both end at
				// this fallback of 15.0, but only the parse failure is logged.
				return new Version(15, 0);
			}
		}
        
		public string StartupScriptName {
			get {
				// GetElementText searches relative to the root, so the tag must be a direct child
				// of the root element, and null means it is absent.
				return indexXmlDocument.GetElementText(STARTSCRIPT_TAG);
			}
		}
		
        public string ScriptDirectoryName {
            get {
                string name = indexXmlDocument.GetElementText(SCRIPT_DIRECTORY_TAG);
                if (name == null) {
                    // When scriptdirectory is absent, the macrodirectory element is accepted
                    // instead and a legacy warning is logged.
                    name = indexXmlDocument.GetElementText(MACRO_DIRECTORY_TAG);
                    if (name != null) {
                        Logger.Warning("Legacy index.xml found");
                    }
                }
                return name;
            }
        }

        public string DataDirectoryName {
            get {
                return indexXmlDocument.GetElementText(DATA_DIRECTORY_TAG);
            }
        }
    }
}
