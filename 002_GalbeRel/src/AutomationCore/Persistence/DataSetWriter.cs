/*
 * Saves a DataSet as XML data or as an XML schema in a file, creating the file's directory first
 * if it is missing. Both methods lock the data set while writing, log any exception and return
 * false instead of throwing, and close the writer in the finally block.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Persistence {
    public class DataSetWriter {
        public DataSetWriter() {
        }

        public bool WriteXml(DataSet dataSet, FileInfo file) {
            // The default mode writes only the data, without an inline schema.
            return WriteXml(dataSet, file, XmlWriteMode.IgnoreSchema);
        }

        public bool WriteXml(DataSet dataSet, FileInfo file, XmlWriteMode writeMode) {
            lock (dataSet) {
                XmlWriter writer = null;
                try {
                    writer = CreateWriter(file);
                    dataSet.WriteXml(writer, writeMode);
                    // Closing here completes the file before AcceptChanges runs.
                    writer.Close();
                    // Changes are accepted only after a successful write, so rows marked unchanged
                    // match what is on disk; after a failure the pending changes remain.
                    dataSet.AcceptChanges();
                } catch (Exception e) {
                    Logger.Error(e);
                    return false;
                } finally {
                    if (writer != null)
                        writer.Close();
                }
            }
            return true;
        }

        public bool WriteXmlSchema(DataSet dataSet, FileInfo file) {
            lock (dataSet) {
                XmlWriter writer = null;
                try {
                    writer = CreateWriter(file);
                    dataSet.WriteXmlSchema(writer);
                } catch (Exception e) {
                    Logger.Error(e);
                    return false;
                } finally {
                    if (writer != null)
                        writer.Close();
                }
            }
            return true;
        }
      
        private static XmlWriter CreateWriter(FileInfo file) {
            DirectoryInfo directory = file.Directory;
            if (!directory.Exists) {
                Logger.Information("Creating " + directory.FullName);
                directory.Create();
            }
            return XmlWriter.Create(file.FullName, XmlUtilities.CreateWriterSettings(true));
        }
   }
}
