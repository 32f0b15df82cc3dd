using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Provides access to base functionality available on all GalbeRel Modeling entities.
    /// </summary>
    [Guid("C32DB00D-DC5F-4bcd-A6DE-9BE8AD5B0C6B")]
    [ComVisible(true)]
    [Description("Provides access to base functionality available on all GalbeRel Modeling entities.")]
    public interface IEntity
    {
        /// <summary>
        /// Entity ID
        /// </summary>
        [Description("Entity ID")]
        string UniqueID
        {
            // The ID is a string, so compare IDs through CompareID rather than by string equality,
            // since that call returns a UniqueIDMatch and not a plain bool.
            get;
        }
        /// <summary>
        /// Compare entity IDs
        /// </summary>
        [Description("Compare entity IDs")]
        UniqueIDMatch CompareID(string otherID);
        /// <summary>
        /// Find attribute by index and IAttributeDefinition
        /// </summary>
        [Description("Find attribute by index and IAttributeDefinition")]
        IAttribute FindIAttribute(object attribDef, int index);
        /// <summary>
        /// Find attribute by name
        /// </summary>
        [Description("Find attribute by name")]
        IAttribute InqIAttribute(string attribName);
        /// <summary>
        /// Inquire all attributes attached to an entity.
        /// </summary>
        [Description("Inquire all attributes attached to an entity.")]
        IAttributeArray InqIAttributes();
        /// <summary>
        /// Attach a new attribute to this entity.
        /// </summary>
        [Description("Attach a new attribute to this entity.")]
        IAttribute AddIAttribute(string attribName);
        /// <summary>
        /// Attach new transient attribute to this entity.
        /// </summary>
        [Description("Attach new transient attribute to this entity.")]
        IAttribute AddITransientAttribute(string attribName);
        /// <summary>
        /// Remove an attribute from this entity.
        /// </summary>
        [Description("Remove an attribute from this entity.")]
        void RemoveAttribute(string attribName);
        /// <summary>
        /// Is the entity modifiable or read-only?
        /// </summary>
        [Description("Is the entity modifiable or read-only?")]
        bool Modifiable
        {
            // U1 marshals the bool as one byte, not the four-byte default for bool across COM;
            // every bool in these interfaces must keep the same marshaling or callers read the
            // wrong width.
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// Set(only true is valid) and inquire the modification state of the entity.
        /// </summary>
        [Description("Set(only true is valid) and inquire the modification state of the entity.")]
        bool Modified
        {
            // One-byte bool, matching the setter below.
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            // Only true is a valid value to set; the setter's marshaling must match the getter's
            // one-byte form.
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }
    }
}
