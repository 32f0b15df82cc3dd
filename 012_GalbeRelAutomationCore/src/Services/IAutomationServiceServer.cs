/*
 * Startable, stoppable server contract that combines disposal, service and application-info
 * interfaces; Start returns a bool and IsRunning reports state.
 */
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.AutomationCore.Services
{
    public interface IAutomationServiceServer : IDisposable2, IAutomationService, IApplicationInfoProvider
    {
        bool Start();
        void Stop();

        bool IsRunning { get; }
    }
}
