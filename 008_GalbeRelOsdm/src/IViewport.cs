/*
 * A named viewport with its camera and a visibility test for single items. isItemVisible takes a
 * component given by its path as a string.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [ComVisible(true),
    Guid(@"D8F8B85F-3ADE-4a81-84B3-5F3D1AAA34D1"),
    Description(@"Base interface for viewports")]
    public interface IViewport
    {
        [Description("Viewport name")]
        string Name { get; }
        [Description("viewport camera")]
        ICamera InqICamera();
        [Description("Inquire if the component is visible in a viewport")]
        [return: MarshalAs(UnmanagedType.U1)]
        bool isItemVisible(string path);
    }
}
