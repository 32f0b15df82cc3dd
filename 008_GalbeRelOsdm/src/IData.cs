using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to a data object.
    /// </summary>
    [System.Runtime.InteropServices.Guid("F9D22EEF-DE54-4FE6-A929-2A85A81AA923")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to a data object")]
    public interface IData
    {
    }
}
