using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6E634ED6-0F7A-428c-8AC9-7AC842D8BD9B")]
    public class FeatureArray :
       Array , // instead of wrapping IArray
      IFeatureArray
    {
      #region Constructor

      /// <summary>
      /// Only Feature arrays can be passed in, which is what lets Items and GetItems cast _Objects
      /// back without copying.
      /// </summary>
      internal FeatureArray(Feature[] Obj)
        : base(Obj)
      {

      }

      #endregion

      #region interface implementation

      /// <summary>
      /// Gets a simple foreach enumerator.
      /// </summary>
      /// <returns>
      /// The new enumerator.
      /// </returns>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public override System.Collections.IEnumerator GetEnumerator()
      {
        // The enumerator walks this array through its base, so it sees the same elements as the
        // indexer.
        return new BaseEnumerator(this);
      }

      /// <summary>
      /// Returns the number of elements in the array.
      /// </summary>
      /// <exception cref="Exception">Error reading the number of
      /// elements in the array.</exception>
      public override int Count
      {
        get { return base.Count; }
      }

      /// <summary>
      /// Returns an item at the specified index.
      /// </summary>
      /// <param name="index">
      /// Index (zero based) within the array.
      /// </param>
      /// <exception cref="Exception">Error getting the element.</exception>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public virtual object Elem(int index)
      {
        // Returns the typed indexer's result as object so COM clients without the typed interface
        // can still fetch elements.
        return this[index];
      }

      /// <summary>
      /// Returns an item at the specified index.
      /// </summary>
      /// <param name="index">
      /// Index (zero based) within the array.
      /// </param>
      /// <exception cref="Exception">Error getting the element.</exception>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public virtual IFeature GetItem(int index)
      {
        return this[index];
      }

      /// <summary>
      /// Get all items in the array as an array of OSDM objects.  This
      /// differs from Items in that Items returns objects of precise
      /// type for faster and less wasteful managed code.
      /// </summary>
      /// <returns>
      /// An array of OSDM objects, or an empty array if there are no
      /// items in this array.
      /// </returns>
      /// <remarks>
      /// The returned array of objects are referenced.
      /// </remarks>
      /// <exception cref="Exception">
      /// Error getting the items.</exception>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public virtual IFeature[] GetItems()
      {
        // The stored Feature[] is returned by reference through array covariance, so callers
        // writing into it change this collection; a store of a non-Feature IFeature would throw at
        // runtime.
        return _Objects as IFeature[];
      }

      #endregion

      #region properties

      #region indexer

      /// <summary>
      /// Returns an item at the specified index.
      /// </summary>
      /// <param name="index">
      /// Index (zero based) within the array.
      /// </param>
      /// <returns>
      /// An item.
      /// </returns>
      public Feature this[int index]
      {
        // An element that is not a Feature comes back as null instead of throwing; range checking
        // is left to the base indexer.
        get { return base[index] as Feature; }
      }

      #endregion

      #region Items

      /// <summary>
      /// Get all items in the array as an array.
      /// </summary>
      /// <returns>
      /// An array of objects, or an empty array if there are no items
      /// in the array.
      /// </returns>
      /// <remarks>
      /// The returned array of objects are referenced.
      /// </remarks>
      /// <exception cref="Exception">Error getting the items.</exception>
      public Feature[] Items
      {
        // Returns the same array instance each time rather than a copy, so callers see and share
        // its contents.
        get { return _Objects as Feature[]; }
      }


      #endregion
      #endregion
    }

}
