/*
 * Exposes an EventLog and a bool-returning method to clear it.
 */
namespace GalbeRel.AutomationCore.Logging
{
    public interface IEventLogProvider
    {
        EventLog EventLog { get; }
        bool ClearEventLog();
    }
}
