using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to a meta object.
    /// </summary>
    [System.Runtime.InteropServices.Guid("825A3E0A-B5C9-4A62-B00F-60840C3ECFAE")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to a meta object")]
    public interface IMeta
    {
    }
}
