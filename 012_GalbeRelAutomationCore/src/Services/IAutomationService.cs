namespace GalbeRel.AutomationCore.Services
{
    /// <summary>
    /// A service of the suite, reached directly or through a messaging proxy.
    /// </summary>
    public interface IAutomationService : IApplicationInfoProvider
    {
    }
}
