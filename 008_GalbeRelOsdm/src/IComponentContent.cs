using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Interface pointer to the content of a component; its entity behaviour is that of IEntity.
    /// </summary>
    [System.Runtime.InteropServices.Guid("42628FCA-33DD-4BBA-BAE0-A53F7EC52C92")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.ComponentModel.Description("Interface pointer to the content of a component")]
    public interface IComponentContent
    {
    }
}
