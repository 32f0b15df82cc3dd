using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Internal usage only: an object with one wrapper per native object.
    /// </summary>
    [System.Runtime.InteropServices.Guid("A532A6CC-3D75-48AF-82CD-572E65B3DECE")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Internal usage only: an object with one wrapper per native object")]
    public interface IUniqueBase
    {
    }
}
