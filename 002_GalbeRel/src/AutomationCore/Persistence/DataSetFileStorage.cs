/*
 * Saves a DataSet to one XML file through DataSetWriter and loads it back with XmlReadMode.Auto.
 */
using System;
using System.IO;
using System.Data;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Persistence
{
	/// <summary> 
	/// Persists datasets as XML files.
	/// </summary>
	public class DataSetFileStorage : IDataSetStorage
	{
		private FileInfo xmlFile;

		public DataSetFileStorage(FileInfo xmlFile)
		{
			this.xmlFile = xmlFile;
		}

		public bool Save(DataSet dataSet)
		{
			// IgnoreSchema writes the data only, so a later Load relies on Auto to use the
			// DataSet's existing schema or infer one.
			return Save(dataSet, XmlWriteMode.IgnoreSchema);
		}

		public bool Save(DataSet dataSet, XmlWriteMode writeMode)
		{
			DataSetWriter writer = new DataSetWriter();
			return writer.WriteXml(dataSet, xmlFile, writeMode);
		}

		public bool Load(DataSet dataSet)
		{
			// Locks on the DataSet itself; false comes back when the file doesn't exist or ReadXml
			// throws, with the error logged.
			lock(dataSet) {

				// read xml file
				if(FileUtilities.Exists(xmlFile)) {

					string xmlFilename = xmlFile.FullName;
					Logger.Information("Reading " + xmlFilename);
					try {
						dataSet.ReadXml(xmlFilename, XmlReadMode.Auto);
						return true;
					}
					catch(Exception e) {
						Logger.Error(e);
					}
				}
			}
			return false;
		}

	}
}
