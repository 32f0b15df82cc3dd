using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to a document.
    /// </summary>
    [System.Runtime.InteropServices.Guid("175411A7-D90C-42B0-9914-6D70AB128182")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to a document")]
    public interface IDocument
    {
    }
}
