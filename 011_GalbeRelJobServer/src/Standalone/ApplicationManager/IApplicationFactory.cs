/*
 * Declares one method that builds an IApplication from an ApplicationEnvironment.
 */
namespace GalbeRel.JobServer.Standalone.ApplicationManager
{
    public interface IApplicationFactory
    {
        IApplication CreateApplication(ApplicationEnvironment environment);
    }
}
