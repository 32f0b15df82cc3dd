/*
 * Produces a job's startup script by copying a template line by line and replacing delimited
 * variables with values from an ApplicationEnvironment. The delimiter is the percent sign by
 * default. GetStartScriptTemplate finds the template named in the job index inside the script
 * directory. GetStartScript chooses the destination, which is the template itself unless a
 * subclass overrides it.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Types.Legacy;

namespace GalbeRel.JobServer.Standalone
{
    public class ScriptGenerator
    {
        private DirectoryInfo inputDirectory;
        private JobIndexXml indexXml;
        private char variableDelimiter;

        public ScriptGenerator(DirectoryInfo inputDirectory, JobIndexXml indexXml)
            : this(inputDirectory, indexXml, '%')
        {
        }

        public ScriptGenerator(DirectoryInfo inputDirectory, JobIndexXml indexXml, char variableDelimiter)
        {
            this.inputDirectory = inputDirectory;
            this.indexXml = indexXml;
            this.variableDelimiter = variableDelimiter;
        }

        protected DirectoryInfo InputDirectory
        {
            get { return inputDirectory; }
        }

        protected JobIndexXml IndexXml
        {
            get { return indexXml; }
        }

        public FileInfo CreateScript(ApplicationEnvironment environment)
        {
            FileInfo startScriptTemplate = GetStartScriptTemplate();

            if (startScriptTemplate == null)
            {
                return null;
            }

            FileInfo destinationStartScript = GetStartScript();

            Logger.Information("Creating script '" + destinationStartScript.Name + "' from template '" + startScriptTemplate.Name + "'");

            string sourceFile = startScriptTemplate.FullName;
            string destinationFile = destinationStartScript.FullName;

            // When template and destination are the same file, output first goes to a temporary
            // file, since one file cannot be read and overwritten at once. The temporary file is
            // then copied over the template and deleted.
            bool useTemporaryDestinationFile = sourceFile.Equals(destinationFile);

            if (useTemporaryDestinationFile) destinationFile = System.IO.Path.GetTempFileName();

            try
            {
                using (StreamReader sr = new StreamReader(sourceFile, true))
                {
                    // An empty template yields null, and nothing is written to the destination.
                    if (sr.Peek() < 0)
                    {
                        return null;
                    }

                    // The writer reuses the encoding detected for the template, so the generated
                    // script keeps it.
                    Encoding encoding = sr.CurrentEncoding;

                    using (StreamWriter sw = new StreamWriter(destinationFile, false, encoding))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Each line goes to Apply on its own together with the delimiter, so a
                            // delimited name cannot span two lines.
                            string modifiedLine = environment.Apply(line, variableDelimiter);

                            sw.WriteLine(modifiedLine);
                        }
                    }
                }

                if (!destinationFile.Equals(destinationStartScript.FullName))
                {
                    FileInfo fi = new FileInfo(destinationFile);
                    
                    fi.CopyTo(destinationStartScript.FullName, true);
                    
                    fi.Delete();
                }
            }
            catch (Exception e)
            {
                // Any I/O error is logged and turned into a null result, which callers treat as a
                // failed script creation.
                Logger.Error(e.ToString());
                return null;
            }

            return destinationStartScript;
        }

        /// <summary>
        /// Logs and returns null when the index names no start script or the script is not found in
        /// the script directory.
        /// </summary>
        public virtual FileInfo GetStartScriptTemplate()
        {
            string scriptName = indexXml.StartupScriptName;

            if (Strings.IsEmpty(scriptName))
            {
                Logger.Error("Start script not specified");
                return null;
            }

            DirectoryInfo scriptDirectory = JobWorkerUtilities.GetScriptDirectory(inputDirectory, indexXml);

            FileInfo scriptFile = FileUtilities.FileInfo(scriptDirectory, scriptName);

            if (!FileUtilities.Exists(scriptFile))
            {
                Logger.Error("Startup script " + scriptName + " not found in job archive");
                return null;
            }

            return scriptFile;
        }

        /// <summary>
        /// Destination for the generated script. By default it is the template itself, which makes
        /// CreateScript go through a temporary file.
        /// </summary>
        protected virtual FileInfo GetStartScript()
        {
            return GetStartScriptTemplate();
        }
    }
}
