using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to a 2D edge; its edge behaviour is that of IEdge.
    /// </summary>
    [System.Runtime.InteropServices.Guid("CF07C962-7746-440E-B0F3-2CE2308ECB92")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to a 2D edge")]
    public interface IEdge2D
    {
    }
}
