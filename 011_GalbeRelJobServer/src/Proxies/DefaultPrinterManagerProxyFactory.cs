using GalbeRel.AutomationCore.Messaging.Proxies;
using GalbeRel.AutomationCore.Printing;

namespace GalbeRel.JobServer.Proxies
{
/// <summary>
/// <c>PrinterManagerProxyFactory</c> offers the capability to create printer manager proxies for different <c>MessageEndPoint</c>s.
/// </summary>
public class DefaultPrinterManagerProxyFactory : DefaultProxyFactory <IPrinterManager, PrinterManagerMessagingProxy>
{
}
}
