using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to a coordinate system; its component behaviour is that of IComponent.
    /// </summary>
    [System.Runtime.InteropServices.Guid("E2649768-B687-4083-91D9-72D8EECAEC36")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to a coordinate system")]
    public interface ICoordinateSystem
    {
    }
}
