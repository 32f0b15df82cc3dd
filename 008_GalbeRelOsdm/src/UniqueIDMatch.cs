/*
 * Possible results of an ID comparison, numbered from IDsEqual at 0 to IDsDerived at 2.
 */
using System.Runtime.Remoting;
using System.ComponentModel;

namespace GalbeRel.Osdm {
    [Description("Result of IEntity::CompareID")]
  public enum UniqueIDMatch {
    IDsEqual,
    IDsNotEqual,
    IDsDerived
  }
}
