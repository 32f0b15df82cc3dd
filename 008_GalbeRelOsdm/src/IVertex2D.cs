using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to a 2D vertex; its vertex behaviour is that of IVertex.
    /// </summary>
    [System.Runtime.InteropServices.Guid("34921F00-8F3E-4788-A444-0FDCE5289E34")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to a 2D vertex")]
    public interface IVertex2D
    {
    }
}
