/*
 * Declares the contracts a host and an add-in use across the System.AddIn pipeline: lifecycle
 * callbacks tagged with connect and remove modes, plus a second contract that exposes the add-in's
 * tests by index.
 */
using System.AddIn.Pipeline;
using System.AddIn.Contract;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.AddIn.Hosting;

namespace GalbeRel.Osdm.Contracts
{

    public enum ConnectMode
    {
        AfterStartup,
        Startup,
        External,
        CommandLine,
        Solution,
        UISetup
    }

    public enum RemoveMode
    {
        HostShutdown,
        UserClosed,
        ForcedClose,
        SolutionClosed
    }

    #region AddIn contract

    /// <summary>
    /// The AddInContract attribute marks this interface as a pipeline contract, and as an IContract
    /// it is reached across the isolation boundary.
    /// </summary>
    [AddInContract()]
    public interface IAddinContract: IContract
    {
        /// <summary>
        /// The U1 marshaling makes the bool return travel as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool OnConnection(IServiceContainer serviceContainer, ConnectMode connectMode, AddInToken addinInstance, ref object[] custom);
        [return: MarshalAs(UnmanagedType.U1)]
        bool OnDisconnection(RemoveMode removeMode, ref object[] custom);

        void OnAddInsUpdate(ref object[] custom);

        void OnBeginShutdown(ref object[] custom);

        void OnStartupComplete(ref object[] custom);

        /// <summary>
        /// Returns the separate test contract through the add-in contract.
        /// </summary>
        IAddinTestsContract Tests { get; }
    }


    #endregion //AddIn contract


    #region contract for neutral tests

    public interface IAddinTestsContract: IContract
    {
        int Count { get; }
        /// <summary>
        /// Tests are picked by integer index, and TestName takes the same kind of index; userParam
        /// is passed by reference, so the test can replace it.
        /// </summary>
        void RunTest(int testIndex, ref object userParam);
        void SetUp(ref object userParam);
        void TearDown();
        string TestName(int testIndex);
    }

    #endregion //contract for neutral tests
}
