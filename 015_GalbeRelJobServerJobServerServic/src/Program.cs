/*
 * Entry point: hands one JobServerService instance to ServiceBase.Run, which runs it until it
 * stops.
 */
using System.ServiceProcess;

namespace GalbeRel.JobServer.JobServerService {
    static class Program {
        static void Main() {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new JobServerService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
