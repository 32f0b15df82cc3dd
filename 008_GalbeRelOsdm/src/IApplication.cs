using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using GalbeRel.Osdm;

namespace GalbeRel.Osdm
{
/// <summary>
/// <para>Interface for GalbeRel Modeling application.</para>
/// </summary>
[ Guid("5B45AFF1-D3B8-4e0d-BB90-B1DF834AEC1D")]
[ ComVisible(true)]
[ Description("Interface for GalbeRel Modeling application.")]
 public interface IApplication
{
  /// <summary>
  /// <para>Interface pointer to the Modeler.</para>
  /// </summary>
  [ Description("Interface pointer to the Modeler.")]
  IModeler InqIModeler(double res);
  /// <summary>
  /// <para>Access to a collection of system settings.</para>
  /// </summary>
  [ Description("Access to a collection of system settings.")]
  ISystemSettings InqISystemSettings();
  /// <summary>
  /// <para>Interface pointer to the 3D document.</para>
  /// </summary>
  [ Description("Interface pointer to the 3D document.")]
  IDocument3D InqIActive3DDocument();
  /// <summary>
  /// <para>Load a file into GalbeRel Modeling, specifying the full path
  /// and filename.</para>
  /// </summary>
  [ Description("Load a file into GalbeRel Modeling, specifying the full path and filename.")]
  IComponentArray ILoadFile(string filename);
  /// <summary>
  /// <para>Get a reference to an add-in. If the add-in is not yet
  /// active, it will be loaded.</para>
  /// </summary>
  [ Description("Get a reference to an add-in. If the add-in is not yet active, it will be loaded.")]
  IOsdmAddin AcquireAddin(string ProgID, out AddinLoadStatus status);
  /// <summary>
  /// <para>Release a previously acquired COM add-in reference.</para>
  /// </summary>
  [ Description("Release a previously acquired COM add-in reference.")]
  [ return: MarshalAs(UnmanagedType.U1)] bool ReleaseAddin([ Description("ProgID of the COM-based GalbeRel Modeling add-in")]
    string ProgID);
  /// <summary>
  /// <para>GalbeRel Modeling version string.</para>
  /// </summary>
  [ Description("GalbeRel Modeling version string.")]
  string Version
  {
    // This is a plain string meant for display. Do not parse it to check compatibility.
    get;
  }
  /// <summary>
  /// <para>Lock the user interface (prevent user interaction).</para>
  /// </summary>
  [ Description("Lock the user interface (prevent user interaction).")]
  void LockUserInterface();
  /// <summary>
  /// <para>Unlock the user interface (allow user interaction).</para>
  /// </summary>
  [ Description("Unlock the user interface (allow user interaction).")]
  void UnlockUserInterface();
  /// <summary>
  /// <para>Send a command into OSDM</para>
  /// </summary>
  [ Description("Send a command into OSDM")]
  object SendCommand(string str);
  /// <summary>
  /// <para>Post a command into OSDM's input buffer</para>
  /// </summary>
  [ Description("Post a command into OSDM's input buffer")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  void PostCommand(string str);
  /// <summary>
  /// <para>Return the math utility interface.</para>
  /// </summary>
  [ Description("Return the math utility interface.")]
  IMathUtility InqIMathUtility();
  /// <summary>
  /// <para>Internal usage only.</para>
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [ Description("Internal usage only.")]
  void ForceGC();
  /// <summary>
  /// <para>Internal usage only.</para>
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [ Description("Internal usage only.")]
  int RemotingPort
  {
    // This is the port used for the .NET Remoting connection to the application. It is hidden from
    // callers.
    get;
  }
  /// <summary>
  /// <para>Internal usage only.</para>
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [ Description("Internal usage only.")]
  string InqApartmentState();
  /// <summary>
  /// This is hidden from IntelliSense but still COM visible.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [ Description("Internal usage only.")]
  IDebug InqIDebug();
  /// <summary>
  /// <para>Current language used by GalbeRel Modeling.</para>
  /// </summary>
  [ Description("Current language used by GalbeRel Modeling.")]
  string CurrentLanguage
  {
    // CreateIAttributeDefinition returns a definition that must be given parameters through
    // AddParameter and then registered with Register before it can be used.
    get;
  }
  /// <summary>
  /// <para>Creates a new attribute definition with the given name.</para>
  /// </summary>
  IAttributeDefinition CreateIAttributeDefinition(string Name);
  /// <summary>
  /// <para>Returns an IGeoMathLib object.</para>
  /// </summary>
  [ Description("Returns an IGeoMathLib object.")]
  IGeoMathLib InqIGeoMathLib();
  /// <summary>
  /// <para>Returns an ISheetAdvisorUtilities object.</para>
  /// </summary>
  [ Description("Returns an ISheetAdvisorUtilities object.")]
  ISheetAdvisorUtilities InqISheetAdvisorUtilities();
  #region Methods
  /// <summary>
  /// <para>Interface pointer to the 3D document.</para>
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Obsolete("This function call will fail across AppDomain or process boundaries. Call InqIActive3DDocument instead and cast the return value to Document3D.")]
  [ ComVisible(false)]
  Document3D InqActive3DDocument();
  #endregion Methods
}
}
