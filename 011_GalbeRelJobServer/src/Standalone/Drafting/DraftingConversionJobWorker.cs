using System;
using System.Collections.Generic;
using System.IO ;
using System.Xml ;
using GalbeRel.AutomationCore.Logging ;
using GalbeRel.AutomationCore.Utilities ;
using FileUtilities = GalbeRel.AutomationCore.Utilities.FileUtilities ;

namespace GalbeRel.JobServer.Standalone.Drafting
{
    /// <summary>
    /// Job work for drafting viewable generation.
    /// </summary>
    public class DraftingConversionJobWorker : AbstractDraftingJobWorker
    {
        /// <summary>
        /// Drafting viewable conversion; the result files are listed in param.csl in the output
        /// directory.
        /// </summary>
        public DraftingConversionJobWorker()
        {
            // Empty
        }

        #region IStandaloneJobWorker

        /// <summary>
        /// Called from Initialize.
        /// Returns the job types handled by default by this resource.
        /// 
        /// Overrides base implementation in order to add 'viewablegeneration' to
        /// the supported job types.
        /// </summary>
        protected override List<String> DefaultSupportedJobTypes
        {
            get
            {
                // "viewablegeneration" is accepted alongside the current job type name.
                List<String> supportedJobTypes = Lists.Create(DraftingConversionJobTypeConfiguration.JOB_TYPE);
                // Older OFM releases use 'viewablegeneration' job type
                supportedJobTypes.Add("viewablegeneration") ;
                return supportedJobTypes ;
            }
        }

        /// <summary>
        /// Returns true since drafting conversions has output data to return.
        /// </summary>
        public override bool HasOutputData(Job job) 
        {
            return true;
        }
        #endregion

        #region Drafting Viewable

        /// <summary>
        /// Reads 'param.csl' (if it exists) for output files that the drafting viewable process
        /// may report. (No output files should exist if the drafting viewable failed).
        /// </summary>
        private List<ViewableFile> GetViewablesFiles() 
        {
            List<ViewableFile> files = new List<ViewableFile>();
            
            // Without the success file, an empty list is returned, which FillOutputIndexXml turns
            // into NoOutputFilesFound.
            if (this.SuccessFile.Exists) 
            {
                // Only try to find output files when the job succeeded. This particular
                // drafting macro does however ALWAYS create an output directory with a
                // param.csl file (in SilentPlotConversion). This might cause confusion
                // if the param.csl file remained in the work directory when redistributing
                // to another job server in high availability.

                FileInfo fileListFile = FileUtilities.FileInfo(WorkOutputDirectory, "param.csl") ;

                if (fileListFile.Exists)
                {
                    // Each line is comma-separated, with '"' or '\'' quoting, as path, format,
                    // mime type and optional name and error. For example
                    // 'a/b.pdf,pdf,application/pdf' gives three tokens, so name and error stay
                    // null.
                    using (StreamReader fileList = new StreamReader(fileListFile.FullName, System.Text.Encoding.UTF8))
                    {
                        string line = null;
                        while ((line = fileList.ReadLine()) != null)
                        {
                            StringTokenizer tokenizer = new StringTokenizer(line, new char[] { ',' }, new char[] { '"', '\'' });
                            List<String> tokens = tokenizer.GetTokens();

                            // Lines with fewer than three tokens are skipped without a warning.
                            if (tokens.Count >= 3)
                            {
                                String fullZipPath = tokens[0];
                                String format = tokens[1];
                                String mimetype = tokens[2];
                                String name = tokens.Count >= 4 ? tokens[3] : null;
                                String error = tokens.Count >= 5 ? tokens[4] : null;

                                bool duplicate = false;
                                // Only the file name is kept; the directory part of the listed
                                // path is dropped.
                                String filename = !Strings.IsEmpty(fullZipPath) ? new FileInfo(fullZipPath).Name : null;
                                if (filename != null)
                                {
                                    foreach (ViewableFile file in files)
                                    {
                                        // Duplicates are matched by file name ignoring case, and
                                        // the first entry wins. Entries with no path are never
                                        // treated as duplicates.
                                        duplicate = Strings.EqualsIgnoreCase(file.Filename, filename);
                                        if (duplicate)
                                        {
                                            Logger.Warning("Drafting viewable creation : Trying to add '" + filename + "' twice");
                                            break;
                                        }
                                    }
                                }
                                if (!duplicate)
                                {
                                    files.Add(new ViewableFile(filename, format, mimetype, name, error));
                                }
                            }      
                        }
                    }
                }
            }
            
            return files;
        }
        #endregion
        #region AbstractJobWorker

        /// <summary>
        /// Called when the drafting viewable has produced some output.
        /// </summary>
        protected override JobServerError FillOutputIndexXml(XmlDocument document)
        {
            List<ViewableFile> viewables = GetViewablesFiles();
            // An empty list counts as a failure even if the application reported success.
            if (viewables.Count == 0)
            {
                Logger.Error("Drafting viewable creation : Didn't find any output files");
                return JobServerError.Create(ErrorCode.NoOutputFilesFound);
            }

            XmlElement results = document.CreateElement("results");

            foreach (ViewableFile viewable in viewables)
            {
                XmlElement resultFile = viewable.CreateXmlElement(document);
                results.AppendChild(resultFile) ;
            }

            // All result-file elements go under a single "results" element appended to the
            // document root.
            document.DocumentElement.AppendChild(results) ;

            return null;
        }
        #endregion
    }
}
