/*
 * Loading states; unnumbered, so Complete is 0, Structure 1 and Lightweight 2.
 */
using System.Runtime.Remoting;

namespace GalbeRel.Osdm {
  public enum LoadStatus {
    Complete,
    Structure,
    Lightweight,
  }
}
