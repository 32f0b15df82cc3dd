using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface for GalbeRel Modeling User Interface access
    /// </summary>
    [Description("Interface for GalbeRel Modeling User Interface access")]
    [Guid("65D2ABD1-1167-40e9-A94D-39E5C9CB508B")]
    [ComVisible(true)]
    public interface IFrame
    {
        /// <summary>
        /// Create a group for this add-in.
        /// </summary>
        [Description("Create a group for this add-in.")]
        void CreateMenu(IOsdmAddin addin, string groupTitle);
        
        /// <summary>
        /// Add a button to the add-in's group.
        /// </summary>
        [Description("Add a button to the add-in's group.")]
        void AddMenuButton(IOsdmAddin addin, string buttonTitle, string buttonIcon, ActionType aType, string action);
        
        /// <summary>
        /// Removes a previously added button.
        /// </summary>
        [Description("Removes a previously added button.")]
        void RemoveMenuButton(IOsdmAddin addin, string buttonTitle);
        
        /// <summary>
        /// Removes an add-in's group.
        /// </summary>
        [Description("Removes an add-in's group.")]
        void RemoveMenu(IOsdmAddin addin);
    }
}
