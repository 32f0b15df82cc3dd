using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to a procedural curve; its curve behaviour is that of ICurve.
    /// </summary>
    [System.Runtime.InteropServices.Guid("51C9CDCA-9771-45E8-99BB-685C6DC20E78")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to a procedural curve")]
    public interface IProceduralCurve
    {
    }
}
