/*
 * Declares Document, the base wrapper for native document handles; its constructor only casts the
 * CAPI_DOCUMENT pointer to CAPI_META for Meta and adds no state of its own.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

#pragma warning disable 1591

namespace GalbeRel.Osdm
{
    /// <summary>
    /// GalbeRel Modeling Document class.
    /// </summary>
    [ComVisible(true)]
    [Guid("C86A372E-A9BD-4394-B3EC-68EBBF591587")]
    [ClassInterface(ClassInterfaceType.None)]
    [Description(@"Base class for documents handled by GalbeRel Modeling.")]
    public class Document : Meta, IDocument
    {
		unsafe private protected Document(GalbeRel.Internal.CAPI_DOCUMENT *partner)
			: base((GalbeRel.Internal.CAPI_META *)partner)
		{ }
    }
}
