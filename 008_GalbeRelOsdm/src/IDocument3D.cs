using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// 3D model document interface in GalbeRel Modeling.
    /// </summary>
    [Guid("E12B8366-1723-4c81-B0A1-A6DB2E169B00")]
    [ComVisible(true)]
    [Description("3D model document interface in GalbeRel Modeling.")]
    public interface IDocument3D
    {
        /// <summary>
        /// Inquire the root component of the 3D model structure.
        /// </summary>
        [Description("Inquire the root component of the 3D model structure.")]
        IComponent InqIRootComponent();

        /// <summary>
        /// Inquire the selection item corresponding to a component path.
        /// </summary>
        [Description("Inquire the selection item corresponding to a component path.")]
        ISelectionItem CreateISelectionItem(string pathString);
        /// <summary>
        /// ViewportArray of viewports
        /// </summary>
        [Description("ViewportArray of viewports")]
        IViewportArray InqIViewports();

        /// <summary>
        /// Currently active viewport
        /// </summary>
        [Description("Currently active viewport")]
        IViewport IActiveViewport
        {
            // Read-only; the active viewport is chosen by the host, and the getter returns it as
            // an IViewport, one of those listed by InqIViewports.
            get;
        }

        /// <summary>
        /// Inquire the selection item corresponding to a component path.
        /// </summary>
        [Description("Inquire the selection item corresponding to a component path.")]
        ISelectionItem CreateISelectionItem2(string pathString, ISelectable selectableEntity);
    }
}
