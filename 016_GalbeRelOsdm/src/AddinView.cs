using System;
using System.Runtime.InteropServices;
using System.AddIn.Pipeline;
using System.ComponentModel.Design;
using System.AddIn.Hosting;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// A host can find this interface through the add-in and drive its tests. Valid test indexes
    /// run from 0 to Count - 1. SetUp runs once before any RunTest call and TearDown once after the
    /// last one. The object SetUp stores in userParam is passed by reference, so RunTest can read
    /// it or replace it with a per-test result.
    /// </summary>
    public interface IAddinTests
    {
        /// <summary>
        /// Runs a single unit test.
        /// </summary>
        /// <param name="testIndex">The number of the test to run, as defined by <see cref="Count"/>.</param>
        /// <param name="userParam">Custom parameter for each test. Given to the host as a result for the test.</param>
        void RunTest(int testIndex, ref object userParam);

        /// <summary>
        /// A setup function called before all tests.
        /// </summary>
        /// <param name="userParam">Custom parameter containing the set up environment.</param>
        void SetUp(ref object userParam);

        /// <summary>
        /// A teardown function called after all tests finished.
        /// </summary>
        void TearDown();

        /// <summary>
        /// Returns the name of a test.
        /// </summary>
        /// <param name="testIndex">Index of the test to request the name of.</param>
        /// <returns>The test's name.</returns>
        String TestName(int testIndex);

        /// <summary>
        /// The number of unit tests contained in the Add-In.
        /// </summary>
        Int32 Count { get; }
    }

    /// <summary>
    /// The possible reasons an addin might be connected.
    /// </summary>
    public enum ConnectMode
    {
        /// <summary>
        /// Indicates that the host has already connected to the specific Add-In for other reasons; for example,
        /// if the Add-In is also running as a COM Add-In for other hosts.
        /// </summary>
        AfterStartup,
        /// <summary>
        /// Indicates that the host is starting and is loading the Add-Ins.
        /// </summary>
        Startup,
        /// <summary>
        /// Indicates that the host is being executed from an external caller.
        /// </summary>
        External,
        /// <summary>
        /// Indicates that the host is being executed from the command line.
        /// </summary>
        CommandLine,
        /// <summary>
        /// Indicates that the host is loading a new solution or project.
        /// </summary>
        Solution,
        /// <summary>
        /// Indicates that the host has been loaded for UI setup purposes.
        /// </summary>
        UISetup
    }

    /// <summary>
    /// Indicates the reason the addin is being disconnected.
    /// </summary>
    public enum RemoveMode
    {
        /// <summary>
        /// Indicates that the host is performing standard shutdown procedures and unloading the Add-In as part of the
        /// standard shutdown process.
        /// </summary>
        HostShutdown,
        /// <summary>
        /// Indicates that the host is pausing execution or temporarily unloading the Add-In but is intending to load
        /// the Add-In later.
        /// </summary>
        UserClosed,
       /// <summary>
       /// Indicates that the host is closing without normal shutdown procedures because the application has crashed or
       /// it has become unresponsive.
       /// </summary>
        ForcedClose,
        /// <summary>
        /// Indicates that the host is closing solution that includes Add-In project.
        /// </summary>
        SolutionClosed
    }

    /// <summary>
    /// Marks the add-in base (view) type that System.AddIn discovery looks for, so hosts can find
    /// and activate add-ins through it. AutoDispatch with a fixed GUID also exposes the same type
    /// to COM callers. Keep the GUID unchanged, or existing COM clients lose the type.
    /// </summary>
    [AddInBase]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [GuidAttribute("33497071-886E-4cd6-8F1F-67467CE9A36D")]
    [ComVisible(true)]
    public abstract class AddinView
    {
        /// <summary>
        /// System.AddIn activation and COM creation both need a public parameterless constructor.
        /// Derived add-ins must keep one reachable.
        /// </summary>
        public AddinView()
        {
        }

        /// <summary>
        /// Called by the host when an Add-In should connect.
        /// </summary>
        /// <param name="serviceContainer">A reference to the IServiceContainer that represents the shared service
        /// container for the HOST.</param>
        /// <param name="connectMode">An indication as to why the Add-In is being connected to the application.</param>
        /// <param name="addinInstance">An instance of AddInToken that can be used to uniquely identify the executing
        /// Add-In instance.</param>
        /// <param name="custom">An array of string values that is reserved for future use. This array is provided for
        /// custom information and is not affected or assigned a value by the host.</param>
        /// <returns>True if the Add-In should remain connected; false if the Add-In should immediately disconnect.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool OnConnection(IServiceContainer serviceContainer, ConnectMode connectMode, AddInToken addinInstance, ref object[] custom);

        /// <summary>
        /// Called by the host when an Add-in should disconnect.
        /// </summary>
        /// <param name="removeMode">The reason the Add-in is being disconnected from the host.</param>
        /// <param name="custom">An array of string values that is reserved for future use. This array is provided for
        /// custom information and is not affected or assigned a value by the host.</param>
        /// <returns>True if the Add-In should remain disconnected; false if the Add-In should immediately re-connect.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool OnDisconnection(RemoveMode removeMode, ref object[] custom);

        /// <summary>
        /// Called by the host after an add-in update has been completed.
        /// </summary>
        /// <param name="custom">An array of string values that is reserved for future use. This array is provided for
        /// custom information and is not affected or assigned a value by the host.</param>
        public abstract void OnAddInsUpdate(ref object[] custom);

        /// <summary>
        /// Called by the host when the host is about to shut down.
        /// </summary>
        /// <param name="custom">An array of string values that is reserved for future use. This array is provided for
        /// custom information and is not affected or assigned a value by the host.</param>
        public abstract void OnBeginShutdown(ref object[] custom);

        /// <summary>
        /// Called by the host when the host is fully initialized, either at the end of host initialization or immediately
        /// if the Add-In is connected after the host has initialized.
        /// </summary>
        /// <param name="custom">An array of string values that is reserved for future use. This array is provided for
        /// custom information and is not affected or assigned a value by the host.</param>
        public abstract void OnStartupComplete(ref object[] custom);

    }
}
