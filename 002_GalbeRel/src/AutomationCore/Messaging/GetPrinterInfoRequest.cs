/*
 * Message asking a printer manager about one printer by name; executing it stores the manager's
 * answer in the response's PrinterInfo.
 */
using System;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Printing;

namespace GalbeRel.AutomationCore.Messaging
{


    /// <summary>
    /// request to retrieve information about printer with given printer name
    /// </summary>
    [Serializable()]
    public class GetPrinterInfoRequest : AbstractExecutableXmlRequest<IPrinterManager, GetPrinterInfoResponse>
    {

        private string printerName;


        /// <summary>
        /// XmlMessageInitializer looks for a public parameterless constructor like this one when
        /// registering message types.
        /// </summary>
        public GetPrinterInfoRequest()
            : base()
        {
        }

        
        public GetPrinterInfoRequest(string printerName)
        {
            this.printerName = printerName;
        }


        public string PrinterName
        {
            get
            {
                return this.printerName;
            }
            set
            {
                this.printerName = value;
            }
        }


        protected override void DoExecute(IPrinterManager printerManager, GetPrinterInfoResponse response)
        {
            // A null or unknown name is passed to the manager unchanged; the outcome rests on
            // GetPrinterInfo.
            response.PrinterInfo = printerManager.GetPrinterInfo(this.printerName);
        }

    }

}
