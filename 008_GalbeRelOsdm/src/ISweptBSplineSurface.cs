using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to a swept B-spline surface; its surface behaviour is that of ISurface.
    /// </summary>
    [System.Runtime.InteropServices.Guid("02C574AC-5AF3-4A07-BD6D-C9C2BD241468")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to a swept B-spline surface")]
    public interface ISweptBSplineSurface
    {
    }
}
