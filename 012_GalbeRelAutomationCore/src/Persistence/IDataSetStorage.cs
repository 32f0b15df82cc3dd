/*
 * Contract to save a DataSet or load into one, each returning a bool.
 */
using System.Data;

namespace GalbeRel.AutomationCore.Persistence
{
    public interface IDataSetStorage
    {
        bool Save(DataSet dataSet);
        bool Load(DataSet dataSet);
    }
}
