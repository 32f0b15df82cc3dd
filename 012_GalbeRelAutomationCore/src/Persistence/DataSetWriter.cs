/*
 * Writes a DataSet's data or its schema to an XML file, creating the target directory first if
 * needed. Each write locks the DataSet and reports success as a bool, logging failures rather than
 * throwing them.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Persistence
{
	public class DataSetWriter
    {
		#region Constructors

		public DataSetWriter()
		{}

		#endregion

		#region Properties and Methods

		public bool WriteXml(DataSet dataSet, FileInfo file)
		{
			return WriteXml(dataSet, file, XmlWriteMode.IgnoreSchema);
		}
		
		public bool WriteXml(DataSet dataSet, FileInfo file, XmlWriteMode writeMode)
		{
			lock (dataSet)
			{		
				XmlWriter xmlWriter = null;
				
				try
				{
					xmlWriter = CreateWriter(file);

					dataSet.WriteXml(xmlWriter, writeMode);
					xmlWriter.Close();

					// Changes are accepted only after the writer closed without error, so a failed
					// write leaves the rows' pending changes in place.
					dataSet.AcceptChanges();
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
					return false;
				}
				finally
				{
					if (xmlWriter != null) { xmlWriter.Close(); }
				}			
			}
			
			return true;
		}

		public bool WriteXmlSchema(DataSet dataSet, FileInfo file)
		{
			lock (dataSet)
			{		
				XmlWriter xmlWriter = null;
				
				try
				{
					xmlWriter = CreateWriter(file);

					// Unlike WriteXml, writing the schema leaves pending changes unaccepted.
					dataSet.WriteXmlSchema(xmlWriter);
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
					return false;
				}
				finally
				{
					if (xmlWriter != null) { xmlWriter.Close(); }
				}			
			}
			
			return true;
		}

		private static XmlWriter CreateWriter(FileInfo file)
		{
			DirectoryInfo directory = file.Directory;

			if (!directory.Exists) {
				Logger.Information("Creating " + directory.FullName);
				directory.Create();
			}

			// Replaces any existing file at that path.
			return XmlWriter.Create(file.FullName, XmlUtilities.CreateWriterSettings(true));
		}
		#endregion
	}
}
