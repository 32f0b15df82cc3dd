/*
 * Stores a DataSet as XML in a single file. Saving goes through DataSetWriter, and loading reads
 * the file into the given DataSet. Both lock on the DataSet, so a load and a save of the same
 * instance don't overlap.
 */
using System.Data;
using System.IO;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Persistence
{
	public class DataSetFileStorage : IDataSetStorage
    {
		private FileInfo xmlFile;

		#region Constructors

		public DataSetFileStorage(FileInfo xmlFile)
		{
			this.xmlFile = xmlFile;
		}

		#endregion

		#region Properties and Methods

		public bool Save(DataSet dataSet)
		{
			return Save(dataSet, XmlWriteMode.IgnoreSchema);
		}
		
		public bool Save(DataSet dataSet, XmlWriteMode writeMode)
		{
			DataSetWriter writer = new DataSetWriter();
			return writer.WriteXml(dataSet, xmlFile, writeMode);
		}

		public bool Load(DataSet dataSet)
		{
			lock (dataSet)
			{
				// A missing file or a failed read returns false.
				if (FileUtilities.Exists(xmlFile))
				{
					string path = xmlFile.FullName;

					Logger.Information("Reading " + path);

					try
					{
						dataSet.ReadXml(path, XmlReadMode.Auto);
						return true;
					}
					catch(System.Exception e)
					{
						Logger.Error(e);
					}
				}
			}

			return false;
		}
		#endregion
	}
}
