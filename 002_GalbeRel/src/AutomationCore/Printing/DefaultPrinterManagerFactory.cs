/*
 * Singleton factory that builds a new DefaultPrinterManager for the given configuration on every
 * call; nothing is cached or shared between callers.
 */
using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;


namespace GalbeRel.AutomationCore.Printing
{
	public class DefaultPrinterManagerFactory : Singleton<DefaultPrinterManagerFactory>, IPrinterManagerFactory
	{
		// Public interface ///////////////////////////////////////////////////

		public IPrinterManager GetPrinterManager(PrinterConfiguration configuration)
		{
			// The configuration is passed through unchecked, null included.
			return new DefaultPrinterManager(configuration);
		}
	}
}
