/*
 * Collects the viewable files produced by a drafting conversion and lists them in the output index
 * XML under a results element. The list is read from param.csl in the work output directory, and
 * only when the success file exists. Each line of param.csl describes one file as comma-separated
 * fields, which may be quoted. FillOutputIndexXml turns an empty list into a NoOutputFilesFound
 * error; otherwise it appends one result-file element per entry and returns null to signal
 * success.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Utilities;
using System.IO;

using GalbeRel.AutomationCore.Logging;
using System.Xml;
using System.Text;

namespace GalbeRel.JobServer.Standalone.Drafting
{
	public class DraftingConversionJobWorker : AbstractDraftingJobWorker
	{
		protected override List<string> DefaultSupportedJobTypes
		{
			get 
			{
				List<string> supportedJobTypes = Lists.Create<string>(DraftingConversionJobTypeConfiguration.JOB_TYPE);
				supportedJobTypes.Add("viewablegeneration"); // Supports legacy job type
				return supportedJobTypes;
			}
		}

        protected override JobServerError FillOutputIndexXml(XmlDocument document)
        {
            List<ViewableFile> viewableFiles = GetViewablesFiles();

            // An empty list results equally from a missing success file, a missing param.csl, or a
            // file with no usable lines.
            if (viewableFiles.Count == 0)
            {
                Logger.Error("Drafting viewable creation : Didn't find any output files");
                return JobServerError.Create(ErrorCode.NoOutputFilesFound);
            }

            XmlElement resultsElement = document.CreateElement("results");
            
            foreach (ViewableFile viewableFile in viewableFiles)
            {
                XmlElement resultFileXmlElement = viewableFile.CreateXmlElement(document);
                resultsElement.AppendChild(resultFileXmlElement);
            }

            // The document must already have a root element, because the results element is
            // appended under it.
            document.DocumentElement.AppendChild(resultsElement);

            return null; // No error
        }

		public override bool HasOutputData(Job job)
		{
			// Output data is reported for every job, whatever its contents.
			return true;
		}
		
		private List<ViewableFile> GetViewablesFiles()
		{
			List<ViewableFile> viewableFiles = new List<ViewableFile>();

			if (SuccessFile.Exists)
			{
				FileInfo paramCslFile = FileUtilities.FileInfo(WorkOutputDirectory, "param.csl");
				if (paramCslFile.Exists)
				{
					using ( StreamReader reader = new StreamReader(paramCslFile.FullName, Encoding.UTF8) )
                    {
                        String line;
                        while ((line = reader.ReadLine()) != null)
						{
							char[] separators = new char[] { ',' };
							char[] quotes = new char[] { '"', '\'' };
							StringTokenizer tokenizer = new StringTokenizer(line, separators, quotes);
							List<string> tokens = tokenizer.GetTokens();
							// Lines with fewer than three fields are skipped. Field order is path,
							// format and MIME type, then an optional display name and error text.
							// For example, out\a.pdf,pdf,application/pdf gives filename a.pdf with
							// no name and no error.
							if (tokens.Count >= 3)
							{
								string filepath = tokens[0];
								string format = tokens[1];
								string mimetype = tokens[2];
								string name = (tokens.Count >= 4 ? tokens[3] : null);
								string error = (tokens.Count >= 5 ? tokens[4] : null);

								bool duplicateFile = false;
								// Only the file-name part of the path is kept, because that is
								// what gets written as the zipname attribute. An empty path gives
								// a null filename, which skips the duplicate check, so such
								// entries are always added.
								string filename = (!Strings.IsEmpty(filepath) ? new FileInfo(filepath).Name : null);
								if (filename != null)
								{
									foreach (ViewableFile viewableFile in viewableFiles)
									{
										// Duplicates are matched case-insensitively on the file
										// name alone, so a.pdf and A.PDF from different folders
										// count as the same file. The first entry wins.
										duplicateFile = Strings.EqualsIgnoreCase(viewableFile.Filename, filename);
										if (duplicateFile)
										{
											Logger.Warning("Drafting viewable creation : Trying to add '" + filename + "' twice");
											break;
										}
									}
								}
								if (!duplicateFile)
								{
									viewableFiles.Add(new ViewableFile(filename, format, mimetype, name, error));
								}
							}
						}
					}
				}
			}
			return viewableFiles;
		}
    }
}
