namespace GalbeRel.JobServer.Persistence
{
    /// <summary>
    ///   Common interface for job file managers.
    /// </summary>
    public partial interface IJobFileManager : GalbeRel.AutomationCore.Persistence.IFileManager
    {
    }
}
