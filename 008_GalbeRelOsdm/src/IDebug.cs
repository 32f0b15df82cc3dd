using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Internal usage only.
    /// </summary>
    [Guid("DE55BC35-6B28-4833-9A24-AA77E4BE92DA")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Internal usage only.")]
    [ComVisible(true)]
    public interface IDebug
    {
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        int InqCapiOsdmTableSize();
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        string InqTestBaseDir();
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void SimulateButtonClick(IOsdmAddin pIAddin, string buttonTitle);
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        void Break();
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [Description("Internal usage only.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        int InqActiveBaseObjects();

        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        object EchoParameter(object o);
        /// <summary>
        /// Starts the entity profiling.
        /// </summary>
        void startEntityProfiling();
        /// <summary>
        /// Returns the current entity profile.
        /// </summary>
        string dumpEntityProfile();
        /// <summary>
        /// Stops the entity profiling.
        /// </summary>
        void stopEntityProfiling();
        /// <summary>
        /// Internal usage only.
        /// </summary>
        int ProcessID
        {
            // The accessor carries the attributes because a property's getter is what COM exposes
            // as a member.
            [EditorBrowsable(EditorBrowsableState.Never)]
            [Description("Internal usage only.")]
            get;
        }
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        double[] calcVectorCrossProduct(double[] vec1, double[] vec2);
        /// <summary>
        /// Internal usage only.
        /// </summary>
        string BuildtimeCLRVersion
        {
            // Read-only for callers; there is no setter, so the value comes from the
            // implementation alone.
            [EditorBrowsable(EditorBrowsableState.Never)]
            [Description("Internal usage only.")]
            get;
        }
        /// <summary>
        /// Internal usage only.
        /// </summary>
        string RuntimeCLRVersion
        {
            // Compare with BuildtimeCLRVersion to see whether the host runs on the runtime the
            // library was built against.
            [EditorBrowsable(EditorBrowsableState.Never)]
            [Description("Internal usage only.")]
            get;
        }
        /// <summary>
        /// Internal usage only.
        /// </summary>
        string SupportedCLRVersion
        {
            // Read-only; pairs with the two version properties above for runtime checks.
            [EditorBrowsable(EditorBrowsableState.Never)]
            [Description("Internal usage only.")]
            get;
        }
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        void inqSpecialDoubleValues(ref double max_pos, ref double max_neg, ref double min_pos, ref double min_neg, ref double pos_inf, ref double neg_inf, ref double nan);
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        void inqSpecialFloatValues(ref float pos_inf, ref float neg_inf, ref float nan);
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        IOsdmAddin LoadAddin(string addinid, string addinclassname, string filename, AddinType addinType, [MarshalAs(UnmanagedType.U1)] bool defaultdomain);
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        void UnloadAddin(string addinid);
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        string GetAddinNameFromService(string serviceFullName);
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        string[] InqAppDomainInfo();
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        IntPtr InqMainWindowHandler();
        /// <summary>
        /// Internal usage only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Internal usage only.")]
        [return: MarshalAs(UnmanagedType.U1)]
        bool ConnectAddin(IOsdmAddin addin, ConnectMode cMode);
    }
}
