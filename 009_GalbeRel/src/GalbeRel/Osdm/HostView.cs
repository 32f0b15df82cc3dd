/*
 * Declares an abstract, COM-visible base class in which every member is abstract, so a derived
 * view must supply SetToken, the add-in lifecycle callbacks and the test hooks. The fixed GUID and
 * the AutoDispatch class interface expose the class to COM callers through late-bound dispatch.
 */
using System.AddIn.Hosting;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Base class for a host add-in view
    /// </summary>
    /// <remarks>Needed for interop</remarks>
    [System.Runtime.InteropServices.GuidAttribute("D953BCB4-77D2-491a-9E41-0873F1A74AD4"),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch),
    System.Runtime.InteropServices.ComVisible(true)]
    public abstract class HostView : GalbeRel.IOsdmAddin, GalbeRel.IOsdmAddinTests
    {
        public HostView() { }

        public abstract void SetToken(AddInToken token);
        #region IOsdmAddin Members

        /// <summary>
        /// Because custom is passed by ref, an implementation may replace the caller's array as
        /// well as change its elements.
        /// </summary>
        public abstract void OnAddInsUpdate(ref object[] custom);

        public abstract void OnBeginShutdown(ref object[] custom);

        public abstract void OnConnection(object app, ConnectMode cMode, object AddInInst, ref object[] custom);

        public abstract void OnDisconnection(RemoveMode rMode, ref object[] custom);

        public abstract void OnStartupComplete(ref object[] custom);

        #endregion

        #region IOsdmAddinTests
        /// <summary>
        /// userParam is also passed by ref, so a test can hand a new value back to its caller.
        /// </summary>
        public abstract void RunTest(int testIndex, ref object userParam);

        public abstract void SetUp(ref object userParam);

        public abstract void TearDown();

        public abstract int Count { get; }

        public abstract string TestName(int testIndex);
        #endregion
    }
}
