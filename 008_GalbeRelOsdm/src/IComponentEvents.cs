/*
 * Dispatch-only event interface that COM event sinks implement to receive component change
 * notifications.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Events fired by component objects.</para>
/// </summary>
[ Guid("3AE6972B-AA67-4389-8828-2D673091D3BD")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[ ComVisible(true)]
[ Description("Events fired by component objects")]
 public interface IComponentEvents
{
  #region Methods
  /// <summary>
  /// The dispatch sink matches this event by DispId 1; the argument arrives untyped, as object.
  /// </summary>
  [ DispId(1)]
  void ComponentChangedEvent(object comp);
  #endregion Methods
}
}
