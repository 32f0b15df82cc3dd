namespace GalbeRel
{
    /// <summary>
    /// Why an add-in is being connected; the order matches the add-in contract's ConnectMode.
    /// </summary>
    public enum ConnectMode
    {
        AfterStartup,
        Startup,
        External,
        CommandLine,
        Solution,
        UISetup
    }

    /// <summary>
    /// Why an add-in is being disconnected; the order matches the add-in contract's RemoveMode.
    /// </summary>
    public enum RemoveMode
    {
        HostShutdown,
        UserClosed,
        ForcedClose,
        SolutionClosed
    }
}
