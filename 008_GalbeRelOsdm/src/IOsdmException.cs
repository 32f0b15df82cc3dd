/*
 * Exposes a managed exception to COM clients under a fixed interface identity. The members share
 * their names with the properties and the ToString method of System.Exception.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm {
  [ComVisible(true),
  Guid(@"D6BABE66-7CF9-4e37-B9BE-DECFA15DF04F"),
  Description(@"OSDM exception interface")]
  public interface IOsdmException {
    [Description("Gets the HRESULT for the Exception")]
    int HResult { get; }
    [Description("The error message that explains the reason for the exception, or an empty string.")]
    string Message { get; }
    [Description("The name of the application or the object that causes the error.")]
    string Source { get; }
    [Description("A string that describes the contents of the call stack")]
    string StackTrace { get; }
    /// <summary>
    /// Declared here because methods inherited from Object are not part of an interface's COM
    /// vtable; only members the interface declares are reachable there.
    /// </summary>
    [Description("A string representation of the current exception.")]
    string ToString();
  }
}
