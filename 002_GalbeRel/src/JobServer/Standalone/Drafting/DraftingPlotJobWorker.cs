/*
 * Handles drafting plot jobs by checking that the requested printer is installed, both before a
 * job is accepted and again before the drafting application starts. Initialize copies the printer
 * manager factory and printer configuration out of the server configuration.
 * BeforeApplicationStart and GetPrinterManager use those copies, so Initialize must run before
 * them, while CanHandle reads both from the configuration passed to it. A printer counts as
 * installed only when a factory, a configuration and a PrinterInfo for the name are all present.
 * Plots produce no output data, and application errors become a PlotFailed error naming the
 * printer and the host.
 */
using System;
using System.Collections.Generic;
using System.IO;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Diagnostics;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Standalone.Drafting
{
	public class DraftingPlotJobWorker : AbstractDraftingJobWorker, IPrinterManagerFactory
	{
		public DraftingPlotJobWorker()
		{
		}

		public override void Initialize(Job job, StandaloneJobServerConfiguration jobServerConfiguration)
		{
			base.Initialize(job, jobServerConfiguration);
			if (jobServerConfiguration != null)
			{
				// Without Classes the factory stays null, which makes every later printer check
				// fail.
				printerManagerFactory = (jobServerConfiguration.Classes != null ? jobServerConfiguration.Classes.PrinterManagerFactory : null);
				printerConfiguration = jobServerConfiguration.PrinterConfiguration;
			}
		}

		protected override List<string> DefaultSupportedJobTypes
		{
			get 
			{
				List<string> supportedJobTypes = Lists.Create<string>(DraftingPlotJobTypeConfiguration.JOB_TYPE);
				supportedJobTypes.Add("plot");	// Supports legacy job type
				return supportedJobTypes;
			}
		}

		public override CanHandleJobResult CanHandle(List<JobParameter> parameters, StandaloneJobServerConfiguration configuration)
		{
			if (configuration == null)
			{
				Logger.Warning("No configuration passed to DraftingPlotJobWorker.CanHandle");
				return new CanHandleJobResult(false);
			}

			// A job with no PrinterName parameter skips the printer check and is judged only by
			// the base rules.
			JobParameter jobParameter = JobParameter.Find(parameters, "PrinterName");
			if (jobParameter != null)
			{
				string printerToMatch = jobParameter.Value;

				IPrinterManagerFactory printerManagerFactory = (configuration.Classes != null ? configuration.Classes.PrinterManagerFactory : null);
				PrinterConfiguration printerConfiguration = configuration.PrinterConfiguration;

				// The check uses the configuration argument, not the fields that Initialize sets.
				if (!IsPrinterInstalled(printerManagerFactory, printerConfiguration, printerToMatch))
				{
					string resultMessage = "Printer '" + printerToMatch + "' not supported";
					Logger.Information(resultMessage);
					return new CanHandleJobResult(false, resultMessage);
				}
				Logger.Information("Found printer '" + printerToMatch + "'");
			}
			else
			{
				Logger.Warning("No printer specified in job parameters - accepting");
			}

			return base.CanHandle(parameters, configuration);
		}

		public override bool HasOutputData(Job job)
		{
			return false;
		}

		protected override JobServerError BeforeApplicationStart(ApplicationEnvironment environment)
		{
			// A missing index file is reported as invalid input, with the job name as the
			// argument.
			if (IndexXml == null)
			{
                return JobServerError.Create(ErrorCode.InputDataInvalid, Job.Name);
			}

            try
            {
                DraftingIndexXmlReader reader = new DraftingIndexXmlReader(IndexXml);
                string printerName = reader.PrinterName;
                // An index without a printer name only produces a warning, and the job goes on
                // without any printer check.
                if (printerName != null)
                {
                    if (!IsPrinterInstalled(printerManagerFactory, printerConfiguration, printerName))
                    {
                        Logger.Error("Printer '" + printerName + "' not configured");
                        // The error carries the printer name and the local host name, so the
                        // report shows which server lacks the printer.
                        return JobServerError.Create(ErrorCode.PrinterNotConfigured, printerName, Singleton<LocalHost>.GetInstance().GetHostName());
                    }
                    else
                    {
                        Logger.Information("Using printer " + printerName);
                    }
                }
                else
                {
                    Logger.Warning("No printer specified in index file");
                }
            }
            catch (Exception e)
            {
                // Any failure while reading the index becomes a generic internal error instead of
                // an exception for the caller.
                Logger.Error(e.ToString());
                return JobServerError.InternalError;
            }

            return base.BeforeApplicationStart(environment);
		}

		/// <summary>
		/// The application's error text is not used. The error names the printer from the index,
		/// which is null when the index gives none.
		/// </summary>
		protected override JobServerError CreateError(string me10Error)
		{
			DraftingIndexXmlReader reader = new DraftingIndexXmlReader(IndexXml);
			string printerName = reader.PrinterName;

            return JobServerError.Create(ErrorCode.PlotFailed, printerName, Singleton<LocalHost>.GetInstance().GetHostName());
		}

		#region ---------------------------- IPrinterManagerFactory -------------------------------------

		/// <summary>
		/// Delegates to the configured factory, so this worker can itself serve as an
		/// IPrinterManagerFactory. It returns null when Initialize supplied no factory.
		/// </summary>
		public IPrinterManager GetPrinterManager(PrinterConfiguration configuration)
		{
			if (printerManagerFactory == null)
			{
				Logger.Warning("No PrinterManagerFactory configured for " + this.GetType().Name);
				return null;
			}
			return printerManagerFactory.GetPrinterManager(configuration);
		}

		private static bool IsPrinterInstalled(IPrinterManagerFactory printerManagerFactory, PrinterConfiguration printerConfiguration, string printerName)
		{
			// With no configuration, the printer is treated as not installed.
			if (printerConfiguration == null)
			{
				Logger.Warning("No configuration available in 'IsPrinterInstalled' - can't figure out whether printer is supported");
				return false;
			}

			IPrinterManager printerManager = (printerManagerFactory != null ? printerManagerFactory.GetPrinterManager(printerConfiguration) : null);

			// A missing factory, a null manager, or a manager that does not know the printer all
			// lead to false.
			PrinterInfo printerInfo = printerManager != null ? printerManager.GetPrinterInfo(printerName) : null;
			if (printerInfo == null)
			{
				return false;
			}
			return true;
		}
 
		#endregion

		// Private data
		private IPrinterManagerFactory printerManagerFactory;
		private PrinterConfiguration printerConfiguration;
	}
}
