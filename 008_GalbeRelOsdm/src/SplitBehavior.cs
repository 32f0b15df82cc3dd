/*
 * Three-member option enum; Detach is 0 and therefore the default value.
 */
using System.Runtime.Remoting;

namespace GalbeRel.Osdm
{
  public enum SplitBehavior
  {
    Detach,
    Maintain,
    Copy
  }
}
