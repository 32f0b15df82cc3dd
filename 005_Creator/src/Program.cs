/*
 * Reads command-line switches and either builds a bill of material from an XML file and an Excel
 * template, or converts an existing Excel file to another format. Main parses the switches with
 * GetFromArgs and picks one of the two modes by the argument count. It prints usage when required
 * switches are missing, then sets up logging, prepares the target directory and checks the inputs
 * and format before handing work to ExcelFileWriter. In the template mode, CreateBillOfMaterial
 * loads the XML through XmlFile and writes only when its content is reported as ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Model;
using System.IO;
using log4net;
using log4net.Config;
using Microsoft.Office.Interop.Excel;

namespace Creator
{
    public class Program
    {
        static private ILog log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// Switch prefixes matched at the start of an argument, with the value after the colon,
        /// e.g. -xml:C:\data\bom.xml yields C:\data\bom.xml. They are lowercase because GetFromArgs
        /// lowercases each argument before comparing.
        /// </summary>
        static string TEMPLATE_FILE = "-template:";
        static string XML_FILE = "-xml:";
        static string XLS_FILE = "-xls:";
        static string TARGET_FILE = "-targetfile:";
        static string TARGET_DIR = "-targetdir:";
        static string TARGET_FORMAT = "-targetformat:";
        static string IMAGE_SOURCE_DIR = "-images:";
        

        static string LOG_DIR = "-logdir:";

        /// <summary>
        /// On unreadable XML content this only logs an error, so Main ends without output and,
        /// being void, without a failure exit code.
        /// </summary>
        private static void CreateBillOfMaterial(string template, string xml, string targetDir, string targetFile, string targetFormat,string imageDir)
        {
            XmlFile x = new XmlFile(xml);

            if (x.IsContentOk)
            {
                ExcelFileWriter.Write(template, x, targetDir,targetFile,targetFormat,imageDir);
            }
            else
            {
                log.Error("XML File could not be read");
            }
        }

        /// <summary>
        /// Runs the entry thread in a single-threaded apartment, which the Office COM interop
        /// imported here expects.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool outputBillOfMaterial = false;
            string xlsFile = null;
            string template=null;
            string xml=null;
            string targetDir=null;
            string targetFile=null;
            string targetFormat = null;
            string logDir = null;
            string imageDir = null;

            // The count alone decides the mode: five or more arguments select the template mode
            // and exactly four the conversion mode. So four arguments that include -template:
            // still take the conversion path.
            if (args != null && args.Count() >= 5){
                template = GetFromArgs(TEMPLATE_FILE,args);
                xml = GetFromArgs(XML_FILE,args);
                targetDir = GetFromArgs(TARGET_DIR, args);
                targetFile =  GetFromArgs(TARGET_FILE, args);
                targetFormat = GetFromArgs(TARGET_FORMAT, args);
                logDir = GetFromArgs(LOG_DIR, args);
                imageDir = GetFromArgs(IMAGE_SOURCE_DIR, args);

                // These five switches are required; if any is missing, usage is shown. -logdir:
                // and -images: may help reach five arguments but are not required themselves.
                outputBillOfMaterial =   template != null && xml != null && targetFile != null  && targetDir != null && targetFormat != null;
            }
            else
                if (args != null && args.Count() == 4)
                {
                    xlsFile = GetFromArgs(XLS_FILE, args);
                    targetFormat = GetFromArgs(TARGET_FORMAT, args);
                    targetFile = GetFromArgs(TARGET_FILE, args);
                    logDir = GetFromArgs(LOG_DIR, args);

                    outputBillOfMaterial = xlsFile != null && targetFormat != null && targetFile != null;
                }


            if (!outputBillOfMaterial)
            {
                Console.WriteLine("Bill of Material Creator 2.0");
                Console.WriteLine("DRAREZO Datenverarbeitungs GmbH");
                Console.WriteLine("--------------------------------");
                Console.WriteLine("usage: ");
                Console.WriteLine(TEMPLATE_FILE + "<path to template xls file> ");
                Console.WriteLine(XML_FILE + "<path to xml file> ");
                Console.WriteLine(TARGET_DIR + "<target directory>");
                Console.WriteLine(TARGET_FILE + "<filename>.<xls | pdf | htm>");
                Console.WriteLine(TARGET_FORMAT + "<xls | pdf | htm>");
                Console.WriteLine(LOG_DIR + "<target log directory>");
                Console.WriteLine("optional");
                Console.WriteLine(IMAGE_SOURCE_DIR + "<path to images>");
                Console.WriteLine();
                Console.WriteLine("alternate usage: ");
                Console.WriteLine(XLS_FILE + "<path to template xls file> ");
                Console.WriteLine(TARGET_FILE + "<target directory>\\<target file>.<xls | pdf | htm>"); 
                Console.WriteLine(TARGET_FORMAT + "< pdf | htm>");
                Console.WriteLine(LOG_DIR + "<target log directory>");
                Console.WriteLine();
                Console.WriteLine("The target directory will be created if it does not exist");
                Console.WriteLine("The target file will have the same name as the xml file (and .pdf as filetype)");
                Console.WriteLine("If the target already exists, the filename will be modified");
                Console.WriteLine("--------------------------------");

                return;
            }


            // The log directory defaults to the current directory, and a value of "." keeps that
            // default. The property is set, and the directory created, before the configuration
            // file is loaded, so both are in place when logging is configured.
            log4net.GlobalContext.Properties["logDir"] = @".\";
            if (logDir != null && !logDir.Equals("."))
            {
                log4net.GlobalContext.Properties["logDir"] = logDir;
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }
            }
            XmlConfigurator.ConfigureAndWatch(new FileInfo("log4net.config"));


            // Trailing separators are removed, so C:\out\ becomes C:\out. A failure to create the
            // directory is only logged and processing continues.
            if (targetDir != null) targetDir = targetDir.TrimEnd(new char[]{'\\','/'});
            if (targetDir != null && !Directory.Exists(targetDir))
            {
                 try
                 {
                     Directory.CreateDirectory(targetDir);
                 }
                 catch (Exception)
                 {
                     log.Error("Error creating target directory");
                 }
            }

            // Each input path that was given must exist; the first missing one is logged and Main
            // returns without output.
            if (template != null && !File.Exists(template))
            {
                log.Error("Template " + template + " could not be resolved");
                return;
            }
            else
                if (xml != null && !File.Exists(xml))
                {
                    log.Error("Xml file " + xml + " could not be resolved");
                    return;
                }
                else
                    if (xlsFile != null && !File.Exists(xlsFile))
                    {
                        log.Error("Excel file " + xlsFile + " could not be resolved");
                        return;
                    }

            // Only the format switch is checked here, not the extension of the target file name.
            if (!IsTargetFormatKnown(targetFormat))
            {
                log.Error("target format (extension) for " + targetFile + " not known");
                return;
            }

            // A template selects the bill-of-material mode; otherwise an Excel file selects
            // conversion.
            if (template != null)

                CreateBillOfMaterial(template, xml, targetDir, targetFile, targetFormat, imageDir); 
            else
                if (xlsFile != null)
                {
                    ExcelFileWriter.Convert(xlsFile, targetFile, targetFormat);
                }
        }

        /// <summary>
        /// Returns the trimmed text after the first argument that starts with key. The comparison
        /// is lowercase but the value keeps its original case, e.g. key -xls: and argument -XLS:
        /// Book.xls give Book.xls. Returns null when no argument matches.
        /// </summary>
        private static string GetFromArgs(string key, string[] args)
        {
            string result = null;
            if (args != null && key != null)
            {
                result = args.FirstOrDefault(s => s.ToLower().StartsWith(key));
                if (result != null )
                {
                    result = result.Substring(key.Length).Trim();
                }
            }
            return result;
        }

        private static bool IsTargetFormatKnown(string targetFormat)
        {
            List<string> knownFormats = new List<string>() { "pdf", "xls", "xlsx", "html", "htm" };

            // Case-insensitive, so PDF passes, while pdf2 or a null format fail.
            return targetFormat != null && knownFormats.Contains(targetFormat.ToLower());
        }

        /// <summary>
        /// True when the file's extension equals the format with a leading dot under a
        /// current-culture, case-insensitive comparison, e.g. report.PDF with pdf; false when
        /// either value is null.
        /// </summary>
        private static bool TargetFormatMatches(string targetFile, string targetFormat)
        {
            bool result = false;

            if (targetFormat != null && targetFile != null)
            {
                result = Path.GetExtension(targetFile).Equals("." + targetFormat,StringComparison.CurrentCultureIgnoreCase );
            }
            return result;
        }
    }
}
