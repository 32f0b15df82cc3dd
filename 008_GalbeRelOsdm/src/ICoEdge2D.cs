using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to a 2D coedge; its coedge behaviour is that of ICoEdge.
    /// </summary>
    [System.Runtime.InteropServices.Guid("4B439DC0-8C2F-4885-B87C-6FCAA5B66EA1")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to a 2D coedge")]
    public interface ICoEdge2D
    {
    }
}
