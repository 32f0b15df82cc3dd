using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// A coedge is one use of an edge inside a loop. Partner coedges share the same edge.
/// </summary>
[ Guid("83F12E14-5737-4d6e-AA04-7361B2BF9428")]
[ ComVisible(true)]
[ Description("")]
 public interface ICoEdge
{
  #region Properties
  /// <summary>
  /// <para>sense of a coedge with respect to the underlying edge</para>
  /// </summary>
  [ Description("sense of a coedge with respect to the underlying edge")]
  CoEdgeSense EdgeSense
  {
    // The sense is relative to the underlying edge. Reverse means the coedge runs against the
    // edge's parameter t.
    get;
  }
  #endregion Properties
  #region Methods
  /// <summary>
  /// <para>Gets the interface pointer to the owning loop of the coedge.</para>
  /// </summary>
  [ Description("Gets the interface pointer to the owning loop of the coedge.")]
  ILoop InqILoop();
  /// <summary>
  /// <para>Gets the interface pointer to the next coedge in the loop.</para>
  /// </summary>
  [ Description("Gets the interface pointer to the next coedge in the loop.")]
  ICoEdge InqINextCoEdge();
  /// <summary>
  /// <para>Gets the interface pointer to the previous coedge in the
  /// loop.</para>
  /// </summary>
  [ Description("Gets the interface pointer to the previous coedge in the loop.")]
  ICoEdge InqIPreviousCoEdge();
  /// <summary>
  /// <para>Gets the interface pointer to the coedge in the partner
  /// coedge ring.</para>
  /// </summary>
  [ Description("Gets the interface pointer to the coedge in the partner coedge ring.")]
  ICoEdge InqIPartnerCoEdge();
  /// <summary>
  /// <para>Edge interface for the coedge</para>
  /// </summary>
  [ Description("Edge interface for the coedge")]
  IEdge InqIEdge();
  #endregion Methods
}
}
