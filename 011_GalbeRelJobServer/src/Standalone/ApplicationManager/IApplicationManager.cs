/*
 * Looks up applications as a list, by job GUID, or through a factory and environment.
 */
using System;
using System.Collections.Generic;

namespace GalbeRel.JobServer.Standalone.ApplicationManager
{
    public interface IApplicationManager
    {
        List<IApplication> GetApplications();
        IApplication GetApplication(Guid jobGuid);
        IApplication GetApplication(IApplicationFactory applicationJobWorker, ApplicationEnvironment environment);
    }
}
