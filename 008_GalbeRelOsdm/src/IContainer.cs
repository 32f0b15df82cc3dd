using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to a container; its assembly behaviour is that of IComponent.
    /// </summary>
    [System.Runtime.InteropServices.Guid("058E4AFC-62F8-452F-8B1A-E4B1A00BCDD2")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to a container")]
    public interface IContainer
    {
    }
}
