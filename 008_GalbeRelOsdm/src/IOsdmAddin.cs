using System.Runtime.InteropServices;

namespace GalbeRel
{
    /// <summary>
    /// Implemented by every add-in: the application calls it when the add-in is connected,
    /// disconnected, when the set of add-ins changes, and at the end of start-up and the beginning
    /// of shutdown. The custom array is handed through unchanged.
    /// </summary>
    [ComVisible(true)]
    public interface IOsdmAddin
    {
        void OnConnection(object app, ConnectMode cMode, object AddInInst, ref object[] custom);

        void OnDisconnection(RemoveMode rMode, ref object[] custom);

        void OnAddInsUpdate(ref object[] custom);

        void OnStartupComplete(ref object[] custom);

        void OnBeginShutdown(ref object[] custom);
    }
}
