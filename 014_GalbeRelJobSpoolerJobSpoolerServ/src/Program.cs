/*
 * Entry point: ServiceBase.Run gives the single JobSpoolerService to the service control manager
 * and blocks.
 */
using System.ServiceProcess;

namespace GalbeRel.JobSpooler.JobSpoolerService
{
  static class Program
  {
    static void Main()
    {
      ServiceBase[] ServicesToRun;
      ServicesToRun = new ServiceBase[]
      {
        new JobSpoolerService(),
      };

      ServiceBase.Run(ServicesToRun);
    }
  }
}
