using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to a spun B-spline surface; its surface behaviour is that of ISurface.
    /// </summary>
    [System.Runtime.InteropServices.Guid("B581ED48-D229-4D85-B86A-41B8DA3392DB")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to a spun B-spline surface")]
    public interface ISpunBSplineSurface
    {
    }
}
