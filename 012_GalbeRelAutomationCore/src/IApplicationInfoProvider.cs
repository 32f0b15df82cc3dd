namespace GalbeRel.AutomationCore
{
    /// <summary>
    /// Implemented by objects that supply information about the application.
    /// </summary>
    public interface IApplicationInfoProvider
    {
        /// <summary>
        /// Returns the application information.
        /// </summary>
        ApplicationInfo GetApplicationInfo();
    }
}
