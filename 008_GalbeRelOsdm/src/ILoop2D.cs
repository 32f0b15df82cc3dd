using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to the 2D loop
    /// </summary>
    [Guid("82D944A5-A803-4fe1-83CC-0D832CD95C1C")]
    [ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to the 2D loop")]
    public interface ILoop2D
    {
        /// <summary>
        /// Gets the interface pointer to the owning planar profile of the 2D loop.
        /// </summary>
        [System.ComponentModel.Description("Gets the interface pointer to the owning planar profile of the 2D loop.")]
        IPlanarProfile InqIPlanarProfile();
        /// <summary>
        /// Gets the type of 2D loop
        /// </summary>
        [System.ComponentModel.Description("Gets the type of 2D loop")]
        Loop2DType Type2D
        {
            // Read-only classification, returned as a Loop2DType value, which is separate from
            // LoopType on 3D loops.
            get;
        }
    }
    /// <summary>
    /// Interface pointer to an array of 2D loops
    /// </summary>
    [Guid("8D4FE252-73DE-49aa-874F-5A70EA199D7D")]
    [ComVisible(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface ILoop2DArray : System.Collections.IEnumerable
    {
        /// <summary>
        /// Retrieve the enumerator for the 2D loop array
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        new System.Collections.IEnumerator GetEnumerator();
        /// <summary>
        /// The element of 2D loop array
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        object Elem(int index);
        /// <summary>
        /// The number of 2D loop
        /// </summary>
        int Count
        {
            // Number of 2D loops in the array.
            get;
        }
        /// <summary>
        /// Get the 2D loop object at the specified index
        /// </summary>
        ILoop2D GetItem(int index);
        /// <summary>
        /// Get all 2D loop objects as a static array
        /// </summary>
        ILoop2D[] GetItems();
    }
    /// <summary>
    /// Interface pointer to an array of loops
    /// </summary>
    [Guid("8A7C0008-3955-4f9a-8384-1045BF6153F9")]
    [ComVisible(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface ILoopArray : System.Collections.IEnumerable
    {
        /// <summary>
        /// Retrieve the enumerator for the loop array
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        new System.Collections.IEnumerator GetEnumerator();
        /// <summary>
        /// The element of loop array
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        object Elem(int index);
        /// <summary>
        /// The number of loop
        /// </summary>
        int Count
        {
            // Number of loops; for a face's loop array this counts every loop returned by
            // InqILoops.
            get;
        }
        /// <summary>
        /// Get the loop object at the specified index
        /// </summary>
        ILoop GetItem(int index);
        /// <summary>
        /// Get all loop objects as a static array
        /// </summary>
        ILoop[] GetItems();
    }


}
