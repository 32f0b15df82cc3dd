/*
 * Fills an Excel template from an XmlFile model through Excel COM interop and can export the
 * result to another format. Write copies the template to a temporary file, opens it, and picks the
 * worksheet. It then finds the start-of-BOM and end-of-change-notice marker cells. It fills the
 * placeholders between those markers, the page headers and footers, one row per component below
 * the BOM marker, and one row per change notice above the end marker. It then saves the workbook
 * under the target name and exports it. All settings are read from the application configuration
 * on every access, with a fallback when a key is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Interop.Excel;
using Model;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Configuration;
using System.Threading;
using System.Reflection;

namespace Creator
{
    public class ExcelFileWriter
    {
        /// <summary>
        /// Semicolon-separated list from the "startOfBom" setting, with empty entries dropped. The
        /// fallback yields the two keys "model" and "startofbom", which FindStartOfBom tries in
        /// that order.
        /// </summary>
        private static string[] StartOfBom 
        { 
            get 
            { 
                var x = ConfigurationManager.AppSettings["startOfBom"];
                if (x == null) x = "model;startofbom";
                return x.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries); 
            } 
        }
        /// <summary>
        /// Has no fallback and is null when the setting is absent. Write's comparisons against
        /// "true" and "auto" then both fail, so no model name is written.
        /// </summary>
        private static string WriteModelName
        {
            get
            {
                var x = ConfigurationManager.AppSettings["writemodelname"];
                return x;
            }
        }
        /// <summary>
        /// Falls back to "STK". The value "first", in any case, makes Write and Convert take the
        /// first worksheet by index instead of by name.
        /// </summary>
        private static string WorkSheetName
        {
            get
            {
                var x = ConfigurationManager.AppSettings["worksheetname"];
                if (x == null) x = "STK";
                return x;
            }
        }
        /// <summary>
        /// Most handlers log a short message at Error level only when debug is off, and always pass
        /// the exception to Debug. The full exception is therefore recorded only when debug logging
        /// is enabled.
        /// </summary>
        public static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ExcelFileWriter));
        /// <summary>
        /// bool.Parse accepts "true" or "false" in any case. Any other text, or an absent setting,
        /// gives false and leaves Excel's calculation mode unchanged.
        /// </summary>
        private static bool CalculationModeManual
        {
            get
            {
                var x = ConfigurationManager.AppSettings["calculationModeManual"];
                if (x != null)
                {
                    try
                    {
                        return bool.Parse(x);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Same format as StartOfBom. The fallback is a single key, and the first key found in the
        /// sheet wins.
        /// </summary>
        private static string[] EndOfChangeNotices
        {
            get
            {
                var x = ConfigurationManager.AppSettings["endOfChg"];
                if (x == null) x = "endofchange";
                return x.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
        /// <summary>
        /// Compared case-insensitively against the cell text once surrounding '%' and spaces are
        /// trimmed. The parameter lookup uses the lower-cased text, so a component must carry the
        /// key "insert_image" for an image to be placed.
        /// </summary>
        private static string INSERT_IMAGE_KEY = "INSERT_IMAGE";

        /// <summary>
        /// Names the entry in xml.Parameters whose value Write puts into the start-of-BOM cell when
        /// the model name is to be written.
        /// </summary>
        private static string AssemblyName
        {
            get
            {
                var x = ConfigurationManager.AppSettings["assemblyName"];
                if (x == null) x = "id_name";
                return x;
            }
        }

        /// <summary>
        /// Produces two files that share one base name: the filled workbook, with the template's
        /// extension, and the export, with targetFormat as its extension. Both are built from
        /// targetDirectory and the file name of targetfile. imageDir is the folder that image names
        /// in component parameters are resolved against.
        /// </summary>
        public static void Write(string templateFile, XmlFile xml, string targetDirectory, string targetfile, string targetFormat, string imageDir)
        {
            // CopyFile runs before the try block, so an exception from copying reaches the caller
            // and Excel is not started.
            var fileItem = CopyFile(templateFile, targetDirectory, targetfile);
            if (fileItem.TargetTempFileName == null || !File.Exists(fileItem.TargetTempFileName))
            {
                log.Error("Error getting filenames; check parameters excelFile and targetFile");
                return;
            }
            Application excelApplication = null;

           try
            {
                // Excel runs visibly here, unlike in Convert. The two prompt-suppressing workbook
                // flags set before saving keep SaveAs from waiting on a dialog.
                excelApplication = new ApplicationClass() { Visible = true };

                //Open the workbook in the targetfile location
                Workbook workBook = OpenWorkbook(excelApplication, fileItem);

                // With CalculateBeforeSave off, the workbook is not recalculated before SaveAs.
                // With manual mode on, formulas are also not recomputed as cells are written.
                excelApplication.CalculateBeforeSave = false;
                if (CalculationModeManual) excelApplication.Calculation = XlCalculation.xlCalculationManual;

                //find worksheet in the workbook
                dynamic workSheet = null;
                // OpenWorkbook returns null when every attempt fails. The Worksheets access below
                // then throws inside this try and is reported as a missing worksheet.
                try
                {
                    if (WorkSheetName.Equals("first", StringComparison.CurrentCultureIgnoreCase))
                    {
                        workSheet = workBook.Worksheets[1];
                    }
                    else
                    {
                        workSheet = workBook.Worksheets[WorkSheetName];
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error: Worksheet " + WorkSheetName + " not found in " + fileItem.TargetTempFileName);
                    return;
                }


                try
                {
                    //find the end of change notice; all worksheet content need to be replaced below this row, 
                    //if no endofchange keyword found in excel, then the whole worksheet will be replaced
                    Range endOfChange = FindEndOfChangeNotice(workSheet);
                    //find the start of the BOM; all worksheet content above this line will be replaced with format '%key%'
                    //the program will llok for 'model' or 'startofbom' keyword, if none found, none of worksheet header and footer will be replaced; only the size and post
                    //of the STUK will be replaced
                    var kvp = FindStartOfBom(workSheet);
                    // When no marker is found, the pair is the default one, with a null Range and
                    // a null key, so the whole BOM block below is skipped.
                    Range startOfBom = kvp.Key;
                    string startOfBoMKey = kvp.Value;
                    if (startOfBom != null)
                    {
                        // The marker cell is blanked first, so it ends up either empty or holding
                        // the model name.
                        startOfBom.Value = "";
                        // "true" always writes the model name. "auto" writes it only when the
                        // marker found was "model" and not "startofbom". Any other value, or null,
                        // never writes it.
                        if (string.Equals(WriteModelName, "true", StringComparison.CurrentCultureIgnoreCase) ||
                            (string.Equals(WriteModelName, "auto", StringComparison.CurrentCultureIgnoreCase) && startOfBoMKey.Equals("model", StringComparison.CurrentCultureIgnoreCase))
                            ) 
                            ReplaceText(startOfBom, xml.Parameters, AssemblyName);

                        //Find model header and footer keys; replace keys with values from xml configuration
                        ReplaceHeaderArea(workSheet, endOfChange, startOfBom, xml);

                        // Page headers and footers are only rewritten when a start-of-BOM marker
                        // exists.
                        ReplaceHeaderAndFooter(workSheet, xml);

                        //find the nr of columns of the STUK
                        int nrOfCols = GetNrOfCols(workSheet, startOfBom.Row + 1);

                        // The BOM layout expected is the marker row, then a column-header row,
                        // then one template row. For example, with the marker in row 10, columns
                        // are counted in row 11 and row 12 is repeated for each component.
                        ReplaceRepititionArea(workSheet, startOfBom.Row + 2, nrOfCols, xml, imageDir);

                    }
                    // Change notices are filled after the BOM on purpose. Filling them inserts
                    // rows at the notice template row, which would shift the BOM row numbers
                    // computed above.
                    if (endOfChange != null && endOfChange.Row > 0)
                    {
                        // The change-notice layout mirrors the BOM, but upward. With the end
                        // marker in row 30, columns are counted in row 29 and row 28 is the notice
                        // template.
                        endOfChange.Value = "";
                        //go through all columns to find cells with %change% and replace with Change enty
                        int nrOfChangeNoticeColumns = GetNrOfCols(workSheet, endOfChange.Row - 1);

                        ReplaceChangeNoticeArea(workSheet, endOfChange.Row - 2, nrOfChangeNoticeColumns, xml);
                    }
                }
                catch (Exception ex)
                {
                    // Errors while filling content are only logged. Execution still falls through
                    // to save and export, so a partly filled workbook is still written.
                    if (!log.IsDebugEnabled) log.Error("General error writing xls file; " + ex.Message);
                    log.Debug("General error writing xls file", ex);
                }

                workBook.CheckCompatibility = false;
                workBook.DoNotPromptForConvert = true;

                // Any earlier result at the target name is removed before SaveAs writes there.
                // File.Delete does not throw when the file is absent.
                File.Delete(fileItem.TargetFileName);

                //save out the workbook to the target xls file location
                SaveWorkbook(workBook, fileItem);
                // The temporary copy is removed once the workbook has been saved under the target
                // name, whether or not the save succeeded.
                File.Delete(fileItem.TargetTempFileName);

                // Export gets deleteAfter set to true, so for pdf, htm and html the saved workbook
                // is deleted once the export is written. For xls and xlsx the saved workbook is
                // kept.
                string targetFormatFileName = fileItem.TargetFileNameWithoutExtension + "." + targetFormat;
                string excelFileName = fileItem.TargetFileName;

                //export to the target format
                Export(workSheet, targetFormatFileName, targetFormat, excelApplication, excelFileName, true);
            }
            catch (Exception ex)
            {
                if (!log.IsDebugEnabled) log.Error("IO error processing excel file");
                log.Debug("IO error processing excel file", ex);

                CloseWorkbooks(excelApplication);
            }
            QuitApplication(excelApplication);
        }

        /// <summary>
        /// Tries to open the temporary copy at most four times (count 1 to 4), pausing one second
        /// after each COMException. Other exception types end the loop and propagate to Write.
        /// Returns null if no attempt succeeds.
        /// </summary>
        private static Workbook OpenWorkbook(Application excelApplication, FileCreationItem fileItem)
        {
            Workbook res = null;
            bool retry = true;
            int count = 1;
            while (retry && count < 5)
            {
                try
                {
                    res = excelApplication.Workbooks.Open(fileItem.TargetTempFileName, Type.Missing, Type.Missing,
                                                                     Type.Missing, Type.Missing, Type.Missing,
                                                                     Type.Missing, Type.Missing, Type.Missing,
                                                                     Type.Missing, Type.Missing, Type.Missing,
                                                                     Type.Missing, Type.Missing, Type.Missing);
                    retry = false;
                }
                catch (COMException ex)
                {
                    // A garbage collection runs before the pause and the next attempt.
                    GC.Collect();
                    retry = true;
                    log.Error("Error opening workbook; retrying " + count + "/5", ex);
                }
                if (retry)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    count++;
                }
            }
            return res;
        }

        /// <summary>
        /// Same retry pattern as OpenWorkbook, with at most four SaveAs attempts. If all of them
        /// fail it returns without throwing, and Write carries on to delete the temp file and
        /// export.
        /// </summary>
        private static void SaveWorkbook(Workbook workBook, FileCreationItem fileItem)
        {
            bool retry = true;
            int count = 1;
            while (retry && count < 5)
            {
                try
                {
                    workBook.SaveAs(fileItem.TargetFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                                                Type.Missing, Type.Missing, Type.Missing);
                    retry = false;
                }
                catch (COMException ex)
                {
                        retry = true;
                    log.Error("Error saving workbook; retrying " + count + "/5", ex);
                }
                if (retry)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    count++;
                }
            }
        }

        /// <summary>
        /// Same retry pattern, with up to four Quit attempts, each retried only after a
        /// COMException.
        /// </summary>
        private static void QuitApplication(Application excelApplication)
        {
            bool retry = true;
            int count = 1;
            while (retry && count < 5)
            {
                try
                {
                    excelApplication.Quit();
                    retry = false;
                }
                catch (COMException ex)
                {
                    retry = true;
                    log.Error("Error quitting applicaiton; retrying " + count + "/5", ex);
                }
                if (retry)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    count++;
                }
            }
        }


        /// <summary>
        /// Exports an existing workbook in place. There is no temporary copy, no placeholder
        /// filling and no retry on open. Excel stays hidden, and deleteAfter is false, so the
        /// source file is never deleted.
        /// </summary>
        public static void Convert(string excelFile, string targetFile, string targetFormat)
        {

            Application excelApplication = null;
            try
            {
                excelApplication = new ApplicationClass() { Visible = false };

                //Open the workbook in the targetfile location
                Workbook workBook = excelApplication.Workbooks.Open(excelFile, Type.Missing, Type.Missing,
                                                                 Type.Missing, Type.Missing, Type.Missing,
                                                                 Type.Missing, Type.Missing, Type.Missing,
                                                                 Type.Missing, Type.Missing, Type.Missing,
                                                                 Type.Missing, Type.Missing, Type.Missing);

                //find worksheet in the workbook
                dynamic workSheet = null;
                try
                {
                    // Same worksheet rule as in Write: "first", in any case, picks the first sheet
                    // by index.
                    if (WorkSheetName.Equals("First", StringComparison.CurrentCultureIgnoreCase))
                    {
                        workSheet = workBook.Worksheets[1];
                    }
                    else workSheet = workBook.Worksheets[WorkSheetName];
                }
                catch (Exception ex)
                {
                    if (!log.IsDebugEnabled) log.Error("Error: Worksheet " + WorkSheetName + " not found in " + excelFile);
                    log.Debug("Error: Worksheet " + WorkSheetName + " not found in " + excelFile, ex);
                    return;
                }

                //---------------------------------------Export the worksheet----------
                Export(workSheet, targetFile, targetFormat, excelApplication, excelFile, false);

            }
            catch (Exception ex)
            {
                if (!log.IsDebugEnabled) log.Error("IO error processing excel file");
                log.Debug("IO error processing excel file", ex);

                CloseWorkbooks(excelApplication);
            }
            // Quit is called directly here, without QuitApplication's retries.
            excelApplication.Quit();
        }

        /// <summary>
        /// Closes every open workbook without saving. If a close throws, it retries that workbook
        /// with every argument missing, which leaves the save decision to Excel's default. All
        /// failures are logged, none are thrown, and a null application does nothing.
        /// </summary>
        private static void CloseWorkbooks(Application excelApplication)
        {
            if (excelApplication == null) return;
            try
            {
                foreach (Workbook workBook in excelApplication.Workbooks)
                {
                    try
                    {
                        if (workBook == null) continue;
                        workBook.Close(false, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            if (workBook == null) continue;
                            workBook.Close(Type.Missing, Type.Missing, Type.Missing);
                        }
                        catch (Exception exc)
                        {
                            if (!log.IsDebugEnabled) log.Error("Error closing workbook");
                            log.Debug("Error closing workbook", exc);
                        }

                        if (!log.IsDebugEnabled) log.Error("Error closing workbook");
                        log.Debug("Error closing workbook", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("General error closing workbook", ex);
            }
        }

        /// <summary>
        /// WorkSheet is dynamic, so the export calls bind at run time. targetFile is the full
        /// output path. excelFile is the workbook file that CloseAndDelete removes when deleteAfter
        /// is set.
        /// </summary>
        private static void Export(dynamic WorkSheet, string targetFile, string targetFormat, Application excelApplication, string excelFile, bool deleteAfter)
        {
            try
            {
                // The format is matched case-insensitively. PDF and HTML exports close Excel and
                // delete the workbook file when deleteAfter is set. Xls and xlsx keep the file and
                // only close workbooks.
                // Any other value does nothing.
                switch (targetFormat.ToLower())
                {
                    // ExportAsFixedFormat is called on the worksheet, so the PDF holds that one
                    // sheet.
                    case "pdf":
                        ////Export to pdf
                        WorkSheet.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, targetFile, Type.Missing,
                                                           Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        CloseAndDelete(excelApplication, excelFile, deleteAfter);
                        break;
                    // "htm" and "html" take the same path. Only the extension the caller put into
                    // targetFile differs.
                    case "htm":
                        WorkSheet.SaveAs(targetFile, XlFileFormat.xlHtml, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        CloseAndDelete(excelApplication, excelFile, deleteAfter);
                        break;
                    case "html":
                        WorkSheet.SaveAs(targetFile, XlFileFormat.xlHtml, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        CloseAndDelete(excelApplication, excelFile, deleteAfter);
                        break;
                    case "xls":
                        //File is allready in right format
                        CloseWorkbooks(excelApplication);
                        break;
                    case "xlsx":
                        CloseWorkbooks(excelApplication);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error("IO error processing excel file", ex);
                CloseWorkbooks(excelApplication);
            }
        }

        /// <summary>
        /// repititionLine is the template row for one notice. With no notices, that template row is
        /// deleted and the rows below move up by one.
        /// </summary>
        private static void ReplaceChangeNoticeArea(dynamic WorkSheet, int repititionLine, int nrOfChangeNoticeColumns, XmlFile xml)
        {
            if (xml.ChangeNotices == null || xml.ChangeNotices.Count == 0)
            {
                //delete the whole repetition line
                dynamic row = WorkSheet.Rows[repititionLine, Type.Missing];
                row.Delete(XlDeleteShiftDirection.xlShiftUp);
            }
            else
            {
                //replace text for each change notice
                int repititionLine2 = repititionLine;
                // The insert position never advances, so each new copy is inserted at the same row
                // and pushes earlier filled rows down. With notices A, B and C, the rows read C,
                // B, A from top to bottom. Each notice is tested against the list's last item with
                // Equals, so an entry equal to the last is also filled in the template row itself
                // without inserting.
                foreach (var notice in xml.ChangeNotices)
                {
                    dynamic row = WorkSheet.Rows[repititionLine2, Type.Missing];
                    if (!notice.Equals(xml.ChangeNotices.Last()))
                    {
                        //make sure there is an empty row underneath
                        dynamic rowS = WorkSheet.Rows[repititionLine2, Type.Missing];
                        // Inserting at the template row shifts it and the rows below down by one;
                        // the template is copied into the new row, and the row below it is filled.
                        rowS.Insert();
                        rowS.Copy(WorkSheet.Rows[repititionLine2, Type.Missing]);
                        row = WorkSheet.Rows[repititionLine2 + 1, Type.Missing];

                    }
                    // Each column up to the counted width is filled on its own. A failure in one
                    // cell is logged and does not stop the rest of the row.
                    for (int i = 1; i <= nrOfChangeNoticeColumns; i++)
                    {
                        try
                        {
                            ReplaceText(row.Columns[i], notice);
                        }
                        catch (Exception ex)
                        {
                            log.Error("Error replacing text", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs both an application and a file path, or it does nothing. The file is deleted only
        /// after the workbooks are closed and Excel has quit, so Excel no longer has it open. Any
        /// failure is logged and not thrown.
        /// </summary>
        private static void CloseAndDelete(Application app, string file, bool delete)
        {
            if (app != null && file != null)
            {
                try
                {
                    CloseWorkbooks(app);
                    app.Quit();

                    if (delete) File.Delete(file);
                }
            catch (Exception ex)
            {
                if (!log.IsDebugEnabled) log.Error("Error exiting Excel application");
                log.Debug("Error exiting Excel application", ex);
            }
            }
        }

        /// <summary>
        /// Scans leftward from column 255 for the rightmost non-blank cell in headerRow and returns
        /// its column number. Headers in columns A to F give 6. An all-blank row gives 1, and a
        /// null sheet or a row below 1 gives 255. The postfix increment returns the value before
        /// adding, so the result is the column itself.
        /// </summary>
        private static int GetNrOfCols(dynamic WorkSheet, int headerRow)
        {
            int upperLimit = 255;
            if (WorkSheet != null && headerRow > 0)
            {
                dynamic row = WorkSheet.Rows[headerRow, Type.Missing];
                dynamic cell = row.Columns[upperLimit];
                while ((cell.Value == null || cell.Value.ToString().Trim().Equals("")) && upperLimit > 1)
                {
                    upperLimit = upperLimit - 1;
                    cell = row.Columns[upperLimit];
                }
            }
            return upperLimit++;
        }

        /// <summary>
        /// Builds three paths from the target name and the template's extension. For example,
        /// template "t.xls", directory "out" and target "bom.pdf" give out\bom, out\bom.xls and
        /// out\bom_temp.xls. A leftover temp file is deleted if possible; otherwise numbered ".xls"
        /// names are tried with i = 1, 2 and so on until one is free.
        /// </summary>
        private static FileCreationItem CopyFile(string templateFile, string targetDirectory, string targetFile)
        {
            string targetFileNameWithoutExtension = Path.Combine(targetDirectory, Path.GetFileNameWithoutExtension(targetFile));
            string targetFileName = targetFileNameWithoutExtension + Path.GetExtension(templateFile);
            string targetTempFileName = targetFileNameWithoutExtension + "_temp" + Path.GetExtension(templateFile);
            if (File.Exists(targetTempFileName))
            {
                try
                {
                    File.Delete(targetTempFileName);
                }
                catch (Exception ex)
                {
                }
                int i = 1;
                while (File.Exists(targetTempFileName))
                {
                    targetTempFileName = Path.Combine(targetDirectory, targetFileNameWithoutExtension + "_" + i++ + ".xls");
                }
            }
            File.Copy(templateFile, targetTempFileName);
            return new FileCreationItem() { TargetTempFileName = targetTempFileName, TargetFileName = targetFileName, TargetFileNameWithoutExtension = targetFileNameWithoutExtension };
        }

        /// <summary>
        /// Removes the extension by text replacement. For example, "report.xls" gives "report".
        /// Null in gives null out.
        /// </summary>
        private static string GetTargetFormatFileName(string excelFileName)
        {
            if (excelFileName != null)
            {
                return excelFileName.Replace(Path.GetExtension(excelFileName), "");
            }
            return null;
        }

        /// <summary>
        /// Tries each configured start key in order and returns the first cell found together with
        /// the key that matched. Write uses that key to decide the "auto" model-name case. With no
        /// match or a null sheet, both parts of the pair are null.
        /// </summary>
        private static KeyValuePair<Range, string> FindStartOfBom(dynamic sheet)
        {
            if (sheet != null)
            {
                foreach (var key in StartOfBom)
                {
                    var res = FindPlaceHolder(sheet, key);
                    if (res != null) return new KeyValuePair<Range,string>(res, key) ;
                }
            }
            return new KeyValuePair<Range,string>();
               
        }

        /// <summary>
        /// Returns the first cell matching any end-of-change key, tried in configured order, or
        /// null.
        /// </summary>
        private static Range FindEndOfChangeNotice(dynamic sheet)
        {
            if (sheet != null)
            {
                foreach (var key in EndOfChangeNotices)
                {
                    var res = FindPlaceHolder(sheet, key);
                    if (res != null) return res;
                }
            }
            return null;
        }

        /// <summary>
        /// The header area is the rows strictly between the end-of-change marker and the
        /// start-of-BOM marker. With no end marker, minRow is 0 and every row above the BOM marker
        /// is searched.
        /// </summary>
        private static void ReplaceHeaderArea(dynamic WorkSheet, Range endOfChange, Range startOfBom, XmlFile xml)
        {
            int minRow = 0;
            if (endOfChange != null) minRow = endOfChange.Row;
            foreach (var key in xml.Parameters.Keys)
            {
                dynamic found = null;
                // Each key is searched again after every replacement until no cell in the area
                // holds its placeholder, so repeated uses of one key are all filled.
                while ((found = FindPlaceHolder(WorkSheet, key, startOfBom.Row, minRow)) != null)
                {
                    if (found != null)
                    {
                        ReplaceText(found, xml.Parameters, key);
                    }
                }
            }
            // need to clear all remaining cells with key
            ClearNotFoundCells(WorkSheet, GetNrOfCols(WorkSheet, 1), startOfBom.Row, minRow);
        }

        /// <summary>
        /// Runs each of the six page-setup header and footer sections through the same parameter
        /// substitution.
        /// </summary>
        private static void  ReplaceHeaderAndFooter(dynamic WorkSheet, XmlFile xml)
        {
            if (xml != null && WorkSheet != null)
            {
                WorkSheet.PageSetup.LeftHeader = ReplaceInPageSetup(WorkSheet.PageSetup.LeftHeader, xml);
                WorkSheet.PageSetup.CenterHeader = ReplaceInPageSetup(WorkSheet.PageSetup.CenterHeader, xml);
                WorkSheet.PageSetup.RightHeader = ReplaceInPageSetup(WorkSheet.PageSetup.RightHeader, xml);
                WorkSheet.PageSetup.LeftFooter = ReplaceInPageSetup(WorkSheet.PageSetup.LeftFooter, xml);
                WorkSheet.PageSetup.CenterFooter = ReplaceInPageSetup(WorkSheet.PageSetup.CenterFooter, xml);
                WorkSheet.PageSetup.RightFooter = ReplaceInPageSetup(WorkSheet.PageSetup.RightFooter, xml);
            }
        }
        /// <summary>
        /// Splits the text on '%' and replaces each piece that names a parameter (lower-cased) with
        /// its value. The pieces are then joined with single spaces, so the '%' signs disappear.
        /// For example, "%date%" with no date parameter splits into "", "date", "" and comes out as
        /// "date" after trimming. A null section becomes "".
        /// </summary>
        private static string ReplaceInPageSetup(string pageSetupValue, XmlFile xml)
        {
            if (xml != null && pageSetupValue != null)
            {
                if (pageSetupValue.ToLower().Contains("%"))
                {
                    var pageSplit = Regex.Split(pageSetupValue, "%", RegexOptions.IgnorePatternWhitespace).ToList();
                    pageSetupValue = string.Join(" ", pageSplit.Select(s =>
                            {
                                if (xml.Parameters.ContainsKey(s.ToLower())) return xml.Parameters[s.ToLower()];
                                else return s;
                            }));
                }
                return pageSetupValue.Trim();
            }
            return "";
        }

        /// <summary>
        /// The copy overwrites the next row rather than inserting one, so existing content below
        /// the template is replaced. With the template in row 12 and three components, row 12 is
        /// copied to 13 and filled, 13 is copied to 14 and filled, then 14 is filled. With no
        /// components, the template row keeps its placeholders.
        /// </summary>
        private static void ReplaceRepititionArea(dynamic WorkSheet, int rowNumber, int nrofCols, XmlFile xml, string imageDir)
        {

            foreach (var compenent in xml.Components)
            {
                dynamic row = WorkSheet.Rows[rowNumber, Type.Missing];
                if (!compenent.Equals(xml.Components.Last()))
                {
                    //Copy structure of the row; then insert values
                    row.Copy(WorkSheet.Rows[rowNumber + 1, Type.Missing]);
                }
                for (int i = 1; i <= nrofCols; i++)
                {
                    try
                    {
                        ReplaceText(row.Columns[i], compenent, imageDir);
                    }
                    catch (Exception ex)
                    {
                        if (!log.IsDebugEnabled) log.Error("Error replacing repitition area");
                        log.Debug("Error replacing repitition area", ex);
                    }
                }
                rowNumber++;
            }

        }

        /// <summary>
        /// With the default rowLimit of 0 and minRow of -1, the first hit anywhere in the sheet is
        /// returned. Returns null for a null sheet or a null placeholder.
        /// </summary>
        private static Range FindPlaceHolder(dynamic sheet, string placeHolder, int rowLimit = 0, int minRow = -1)
        {
            if (sheet != null && placeHolder != null)
            {
                Microsoft.Office.Interop.Excel.Range found = null;
                Microsoft.Office.Interop.Excel.Range first = null;
                // The search text is "%key%" in lower case. Only a hit below minRow is accepted; each
                // search goes on after the previous hit, and ends once it wraps round to the first. A
                // hit at or below rowLimit returns null when rowLimit is positive, which keeps the
                // header search above the BOM.
                while ((found = sheet.Cells.Find(What: "%" + placeHolder.ToLower() + "%", After: (object)found ?? Type.Missing, LookIn: Type.Missing, LookAt: Type.Missing, SearchDirection: XlSearchDirection.xlNext)) != null)
                {
                    // The first hit is remembered so the search can detect when Excel's Find wraps
                    // back round to it.
                    if (first == null) first = found;
                    else if (found.Row == first.Row && found.Column == first.Column) return null;
                    if (found != null && (found.Row > minRow))
                    {
                        if (rowLimit > 0 && found.Row >= rowLimit) return null;
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The cell text is lower-cased and stripped of outer '%' and spaces before being matched.
        /// Checks run in this order: several keys, the image key, a direct parameter, then the
        /// built-in "name", "pos" and "qty" fields. Any other value, including a blank cell or
        /// plain text, keeps its content and has its font turned IndianRed.
        /// </summary>
        private static void ReplaceText(Range range, Component component, string imageDir)
        {
            if (range != null && component != null && component.Parameters != null)
            {
                var rangeValue = range.Value != null ? range.Value.ToString().ToLower() : "";
                rangeValue = rangeValue.Trim( new char[] { '%', ' '});
                if (rangeValue.Contains("%"))
                {
                    //multiple keys;resolve all before replacing the range value
                    var keySplit = Regex.Split(rangeValue, "%", RegexOptions.IgnorePatternWhitespace).ToList();
                    // For example, "%a% / %b%" trims to "a% / %b" and splits into "a", " / ", "b".
                    // Only Parameters is looked up here, so the built-in name, pos and qty fields
                    // are not resolved in a multi-key cell.
                    range.Value = string.Join(" ", keySplit.Select(s =>
                            {
                                if (component.Parameters.ContainsKey(s.ToLower())) return component.Parameters[s.ToLower()];
                                else return s;
                            }));
                }
                else if (rangeValue.Equals(INSERT_IMAGE_KEY, StringComparison.CurrentCultureIgnoreCase) && component.Parameters.ContainsKey(rangeValue.ToLower()))
                {
                    //we should insert an image
                    var imgName = component.Parameters[rangeValue.ToLower()];
                    // A missing image file writes a "cannot be resolved" message into the cell.
                    // Any exception while placing the image is swallowed and leaves the cell
                    // unchanged.
                    var imgFile = Path.Combine(imageDir, imgName);
                    try
                    {
                        if (File.Exists(imgFile))
                        {
                            float imgTop = float.Parse(range.Left.ToString());
                            float imgLeft = float.Parse(range.Top.ToString());
                            float width = float.Parse(range.Width.ToString());
                            float height = float.Parse(range.Height.ToString());

                            // The cell's width and height minus 2 are kept, but the fitting below
                            // uses the full cell width and height.
                            float imgHeight = height - (2);
                            float imgWidth = width - (2);


                            var img = Image.FromFile(imgFile);
                            // actHeight follows the image width and actWidth follows its height.
                            // Each is scaled down with the other to keep the aspect ratio. For
                            // example, a 200×100 image in a cell 80 wide and 50 high gives 50 then
                            // 100, and then 80 then 40.
                            float actHeight = img.Width;
                            float actWidth = img.Height;
                            if (actWidth > height)
                            {
                                actWidth = height;
                                actHeight = (actWidth / img.Height) * actHeight;
                            }
                            if (actHeight > width)
                            {
                                actHeight = width;
                                actWidth = (actHeight / img.Width) * img.Height;
                            }
                            var newImageFile = Path.ChangeExtension(imgFile, "_resized.png");
                            // The scaled thumbnail is written next to the source image and deleted
                            // once the picture has been added. The picture is embedded in the
                            // sheet rather than linked, placed 2 points in from the cell corner
                            // and made 2 points smaller than the fitted size.
                            img.GetThumbnailImage((int)actHeight, (int)actWidth, null, IntPtr.Zero).Save(newImageFile);
                            var pic = range.Worksheet.Shapes.AddPicture(imgFile, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue,
                                imgTop + 2, imgLeft + 2, actHeight - 2, actWidth - 2);
                            // After the picture is placed, the cell's placeholder text is cleared
                            // so only the image remains.
                            range.Value = "";
                            File.Delete(newImageFile);
                        }
                        else range.Value = imgFile + " cannot be resolved";
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else if (component.Parameters.ContainsKey(rangeValue.ToLower()))
                {
                    range.Value = component.Parameters[rangeValue.ToLower()];
                }
                else if (rangeValue.Equals("name"))
                {
                    range.Value = component.Name;
                }
                else if (rangeValue.Equals("pos"))
                {
                    range.Value = component.Position;
                }
                else if (rangeValue.Equals("qty"))
                {
                    range.Value = component.Quantity;
                }
                else
                {
                    range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.IndianRed);
                }
            }
        }

        /// <summary>
        /// Same multi-key and single-key substitution as the component overload, without the image
        /// or built-in fields. A cell that matches nothing is left exactly as it was, with no
        /// colour change.
        /// </summary>
        private static void ReplaceText(Range range, ChangeNotice notice)
        {
            if (range != null && notice != null && notice.Parameters != null)
            {
                var rangeValue = range.Value != null ? range.Value.ToString().ToLower() : "";
                rangeValue = rangeValue.Trim('%', ' ');
                if (rangeValue.Contains("%")) 
                {
                    //multiple keys;resolve all before replacing the range value
                    var keySplit = Regex.Split(rangeValue, "%", RegexOptions.IgnorePatternWhitespace).ToList();
                    range.Value = string.Join(" ", keySplit.Select(s =>
                            {
                                if (notice.Parameters.ContainsKey(s.ToLower())) return notice.Parameters[s.ToLower()];
                                else return s;
                            }));
                }
                else if (notice.Parameters.ContainsKey(rangeValue.ToLower()))
                {
                    range.Value = notice.Parameters[rangeValue.ToLower()];
                }
            }
        }
        /// <summary>
        /// The key is lower-cased before lookup. When it is missing, the cell value is left as it
        /// is and only its font turns IndianRed. For the start-of-BOM cell, that value has already
        /// been blanked.
        /// </summary>
        private static void ReplaceText(Range range, Dictionary<string, string> dictionary, string key)
        {
            if (range != null && dictionary != null)
            {
                if (dictionary.ContainsKey(key.ToLower()))
                {
                    range.Value = dictionary[key.ToLower()];
                }
                else
                {
                    range.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.IndianRed);
                }
            }
        }

        /// <summary>
        /// Blanks every cell in columns 1 to nrOfCols and rows minRow to rowLimit - 1 whose whole
        /// text starts and ends with '%'. For example, "%rev%" is cleared but "Rev %rev%" is not.
        /// The try block is the inner loop's only statement, so a failing cell is logged and the
        /// scan moves on to the next row.
        /// </summary>
        private static void ClearNotFoundCells(dynamic WorkSheet, int nrOfCols, int rowLimit, int minRow)
        {
            if (WorkSheet != null)
            {
                for (int i = 1; i <= nrOfCols; i++)
                {
                    for(int h = minRow; h < rowLimit; h++)
                    
                    try
                    {
                        object cell = WorkSheet.Cells[h, i];
                        Range range = cell as Range;
                        string value = range != null && range.Value != null ? range.Value.ToString() : null;
                        if (value != null && value.StartsWith("%") && value.EndsWith("%"))
                        {
                            try
                            {
                                range.Value = "";
                            }
                            catch (Exception ex)
                            {
                                log.Error(string.Format("Error removing value in cell[{0},{1}], value={2} ", h, i, range.Value));
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        if (!log.IsDebugEnabled) log.Debug("General error clearing not found cells");
                        log.Error("General error clearing not found cells", ex);
                    }

                }
            }
        }
    }
}
