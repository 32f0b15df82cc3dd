/*
 * Describes one picked item to COM clients. It gives the entity that was hit, the component
 * holding it, that component's path as a string, and the transform placing the item relative to
 * the root.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid(@"95590928-B8D2-4f1e-B5C8-D5161A9993FD"),
   Description(@"Interface to a selected IEntity")]
  public interface ISelectionItem {
    [Description("Transformation relative to root.")]
    ITransform3D IGlobalTransform {
      get;
    }
    [Description("IComponent references by this ISelectionItem.")]
    IComponent IReferencedComponent {
      get;
    }
    /// <summary>
    /// The path is a string form of the component also reached through IReferencedComponent.
    /// </summary>
    [Description("String representation of the component path.")]
    string ObjectPath {
      get;
    }
    [Description("IComponent references by this ISelectionItem.")]
    IEntity IReferencedEntity {
      get;
    }
  }
}
