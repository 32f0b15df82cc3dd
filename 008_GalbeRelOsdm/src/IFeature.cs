/*
 * Declares COM-visible interfaces for a modeling feature, exposed through its name, and for an
 * enumerable feature collection that COM clients reach through its enumerator or default member
 * and .NET callers through Count, GetItem or GetItems.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    [Guid("2864E4DE-B642-4135-B29E-88823A46F573")]
    [ComVisible(true)]
    [Description("")]
    public interface IFeature
    {
        ///<summary>
        /// Inquire the name assigned to a feature. Null if no name is assigned.
        ///</summary>
        [Description("Inquire the name assigned to a feature. Null if no name is assigned.")]
        string Name
        {
            get;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        void reserved1(string reserved);
    }

    [Guid("73EA32E3-1139-49a3-BC49-1535607CAA4F")]
    [ComVisible(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IFeatureArray : System.Collections.IEnumerable
    {
        /// <summary>
        /// Dispatch ID -4 marks this as the COM new-enumerator member, which COM automation clients
        /// use for for-each iteration over features.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        new System.Collections.IEnumerator GetEnumerator();
        /// <summary>
        /// Dispatch ID 0 makes Elem the default member, so COM clients can index the collection
        /// directly.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        object Elem(int index);
        int Count
        {
            get;
        }
        IFeature GetItem(int index);
        IFeature[] GetItems();
    }
}
