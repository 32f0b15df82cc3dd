using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Utilities ;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Printing ;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Standalone.Drafting
{
    /// <summary>
    /// Also implements IPrinterManagerFactory by delegating to the factory taken from the server
    /// configuration.
    /// </summary>
    public class DraftingPlotJobWorker : AbstractDraftingJobWorker, IPrinterManagerFactory
    {
        IPrinterManagerFactory printerManagerFactory ;
        PrinterConfiguration printerConfiguration ;


        public DraftingPlotJobWorker()
        {
            // Empty
        }

        #region IStandaloneJobWorker

        /// <summary>
        /// Initializes the IStandaloneJobWorker implementation with a job to be handled
        /// and the job server configuration.
        /// </summary>
        /// <param name="job">The job to be handled.</param>
        /// <param name="jobServerConfiguration">The job server related configuration.</param>
        public override void Initialize(Job job, StandaloneJobServerConfiguration jobServerConfiguration)
        {
            base.Initialize(job, jobServerConfiguration) ;

            // With a null configuration both fields stay null, and any later printer check then
            // fails.
            if (jobServerConfiguration != null)
            {
                this.printerManagerFactory = jobServerConfiguration.Classes != null ? jobServerConfiguration.Classes.PrinterManagerFactory : null ;
                this.printerConfiguration = jobServerConfiguration.PrinterConfiguration ;
            }
        }

        /// <summary>
        /// Called from Initialize.
        /// Returns the job types handled by default by this resource.
        /// 
        /// Overrides the default implementation in order to support 'plot' of Drafting.
        /// </summary>
        protected override List<String> DefaultSupportedJobTypes
        {
            get
            {
                // Both the current job type and the plain "plot" name are accepted.
                List<String> supportedJobTypes = Lists.Create(DraftingPlotJobTypeConfiguration.JOB_TYPE);
                // Add Drafting job name for backward compatibility reasons
                supportedJobTypes.Add("plot") ;
                return supportedJobTypes ;
            }
        }

        /// <summary>
        /// Called from JobWorkerFactory to see if this resource can handle a job with the specified parameters.
        /// Extends the default implementation by taking into account the printer manager.
        /// </summary>
        public override CanHandleJobResult CanHandle(List<JobParameter> parameters, StandaloneJobServerConfiguration configuration) 
        {
            // Without a configuration no printer can be checked, so the job is always refused
            // rather than accepted blindly.
            if (configuration == null)
            {
                Logger.Warning("No configuration passed to DraftingPlotJobWorker.CanHandle") ;
                return new CanHandleJobResult(false) ;
            }

            // If there is no printer given, the job will complete anyway.
            JobParameter printerNameParameter = JobParameter.Find(parameters, "PrinterName") ;
            
            // A job without PrinterName is accepted here; only a named printer has to be known and
            // installed.
            if (printerNameParameter != null)
            {
                string desiredPrinterName = printerNameParameter.Value ;

                // The check uses the configuration passed in, not the fields from Initialize,
                // because CanHandle may run before Initialize.
                IPrinterManagerFactory printerManagerFactory = configuration.Classes != null ? configuration.Classes.PrinterManagerFactory : null ;
                PrinterConfiguration printerConfiguration = configuration.PrinterConfiguration ;

                if (!IsPrinterInstalled(printerManagerFactory, printerConfiguration, desiredPrinterName))
                {
                    string message = "Printer '" + desiredPrinterName + "' not supported" ;
                    Logger.Information(message) ;
                    return new CanHandleJobResult(false, message) ;
                }
                else
                {
                    Logger.Information("Found printer '" + desiredPrinterName + "'") ;
                }
            }
            else
            {
                Logger.Warning("No printer specified in job parameters - accepting") ;
            }
            
            // The printer check only narrows the base decision; the base implementation still has
            // to accept the job.
            return base.CanHandle(parameters, configuration);
        }

        /// <summary>
        /// Returns true if the drafting plot needs output data to return to the client.
        /// </summary>
        public override bool HasOutputData(Job job) 
        {
            return false;
        }
        #endregion

        #region AbstractApplicationJobWorker Overrides

        /// <summary>
        /// Extends the base implementation by verifying that the printer actually exists.
        /// </summary>
        protected override JobServerError BeforeApplicationStart(ApplicationEnvironment environment)
        {
            // The index is needed to read the printer name, so a missing index fails the job as
            // invalid input.
            if (IndexXml == null)
            {
                return JobServerError.Create(ErrorCode.InputDataInvalid, Job.Name) ;
            }

            try
            {
                DraftingIndexXmlReader indexReader = new DraftingIndexXmlReader(IndexXml) ;
                string printerName = indexReader.PrinterName ;

                if (printerName != null)
                {
                    // The printer is checked again at start time because it may have been removed
                    // since CanHandle accepted the job.
                    if (!IsPrinterInstalled(this.printerManagerFactory, this.printerConfiguration, printerName))
                    {
                        Logger.Error("Printer '" + printerName + "' not configured") ;

                        String hostName = LocalHost.GetInstance().GetHostName() ;
                        return JobServerError.Create(ErrorCode.PrinterNotConfigured, printerName, hostName) ;
                    }
                    else
                    {
                        Logger.Information("Using printer " + printerName) ;
                    }
                }
                else
                {
                    Logger.Warning("No printer specified in index file") ;
                }

            }
            catch (Exception exception)
            {
                Logger.Error(exception.ToString()) ;
                // Any exception while reading the index becomes a generic internal error so the
                // application is never started.
                return JobServerError.InternalError;
            }

            return base.BeforeApplicationStart(environment) ;
        }

        /// <summary>
        /// Creates a job server error given an error in the me10 macros.
        /// </summary>
        protected override JobServerError CreateError(string me10Error)
        {
            // Every macro error is reported as a plot failure naming the printer and host; the
            // macro error text itself is not used.
            DraftingIndexXmlReader indexReader = new DraftingIndexXmlReader(IndexXml) ;
            string printerName = indexReader.PrinterName ;

            String hostName = LocalHost.GetInstance().GetHostName() ;
            return JobServerError.Create(ErrorCode.PlotFailed, printerName, hostName);
        }
        #endregion

        #region IPrinterManagerFactory Members

        /// <summary>
        /// Returns the IPrinterManager implementation for the given printer configuration.
        /// </summary>
        public IPrinterManager GetPrinterManager(PrinterConfiguration configuration)
        {
            // Returns null when no factory is configured, so callers must handle a missing printer
            // manager.
            if (this.printerManagerFactory == null)
            {
                Logger.Warning("No PrinterManagerFactory configured for " + GetType().Name);
                return null;
            }
            return this.printerManagerFactory.GetPrinterManager(configuration);
        }

        #endregion
        #region Private

        /// <summary>
        /// Returns true if the printer is explicitly configured and installed.
        /// </summary>
        private static bool IsPrinterInstalled(IPrinterManagerFactory printerManagerFactory, PrinterConfiguration printerConfiguration, String printerName)
        {
            // A printer counts as installed only if a configuration exists, a manager is available
            // and the manager knows the printer.
            if (printerConfiguration == null)
            {
                Logger.Warning("No configuration available in 'IsPrinterInstalled' - can't figure out whether printer is supported") ;
                return false ;
            }

            IPrinterManager printerManager = printerManagerFactory != null ? printerManagerFactory.GetPrinterManager(printerConfiguration) : null ;
            PrinterInfo printerInfo = printerManager != null ? printerManager.GetPrinterInfo(printerName) : null ;

            if (printerInfo == null)
            {
                return false ;
            }

            return true ;
        }

        #endregion
    }
}
