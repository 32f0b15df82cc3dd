using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Marks the entities a selection item can refer to: components, edges, faces, vertices and features.
    /// </summary>
    [System.Runtime.InteropServices.Guid("525D467C-139E-4DC0-B698-C6A53632DB1D")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Marks the entities a selection item can refer to: components, edges, faces, vertices and features")]
    public interface ISelectable
    {
    }
}
