using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to an assembly; its component behaviour is that of IComponent.
    /// </summary>
    [System.Runtime.InteropServices.Guid("71666A99-B78C-4492-98E7-552406866554")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to an assembly")]
    public interface IAssembly
    {
    }
}
