/*
 * Carries a job-server error as an ErrorCode plus optional format arguments and turns it into a
 * localized message. The constructor is protected, so instances come from the static Create
 * methods, the InternalError property or subclasses. GetLocalizedMessage maps the code to a
 * resource key and formats that resource with the stored arguments for the requested locale.
 * Because the method is virtual, subclasses can replace the lookup.
 */
using System;

using GalbeRel.JobServer.Localization;

using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer
{
    //============================================================
    // JobServerError
    //============================================================

    public class JobServerError
    {
        #region Fields

        //--------------------------------------------------------

        int errorCode; // one of ErrorCode values

        //--------------------------------------------------------
        // optional properties that provide more details for
        // the error; in the case of class JobServerError, these
        // are used as the parameters for the format string of
        // the localized message

        object[] args;

        #endregion Fields

        #region Construction

        //--------------------------------------------------------

        protected JobServerError(int errorCode, params object[] args)
        {
            // The code is kept as an int and cast back by the ErrorCode property, so any integer a
            // subclass passes is stored as it is, even one with no named ErrorCode member.
            this.errorCode = errorCode;
            // Only the array reference is stored, so a caller that later changes the array's
            // elements also changes the arguments used for the message.
            this.args = args;
        }

        #endregion Construction

        #region Getter

        //--------------------------------------------------------

        public ErrorCode ErrorCode
        {
            get { return (ErrorCode) this.errorCode; }
        }

        //--------------------------------------------------------

        public static JobServerError InternalError
        {
            // Each read builds a new error object with the local host name as its only format
            // argument, so the InternalError message can name the machine it came from.
            get { return Create(ErrorCode.InternalError, LocalHost.GetInstance().GetHostName()); }
        }

        #endregion Getter

        #region Object creation

        public static JobServerError Create(ErrorCode code)
        {
            // The literal null binds to the params array itself, so args ends up null rather than
            // an array holding one null element.
            return new JobServerError((int) code, null);
        }

        //--------------------------------------------------------

        public static JobServerError Create(ErrorCode code, params object[] args)
        {
            return new JobServerError((int) code, args);
        }

        #endregion Object creation

        #region Localization

        //--------------------------------------------------------

        public virtual String GetLocalizedMessage(String locale)
        {
            // Most codes map to a resource key with the same name. ProcessKilled uses
            // "BodyJobKilled" instead, and ApplicationError uses "ApplicationReturnedError".
            switch (this.ErrorCode)
            {
                case ErrorCode.InputDataInvalid: return LocalizedResources.GetFormattedString("InputDataInvalid", locale, this.args);
                case ErrorCode.NoOutputFilesFound: return LocalizedResources.GetFormattedString("NoOutputFilesFound", locale, this.args);
                case ErrorCode.DownloadFailed: return LocalizedResources.GetFormattedString("DownloadFailed", locale, this.args);
                case ErrorCode.UploadFailed: return LocalizedResources.GetFormattedString("UploadFailed", locale, this.args);
                case ErrorCode.ZipFailed: return LocalizedResources.GetFormattedString("ZipFailed", locale, this.args);
                case ErrorCode.UnzipFailed: return LocalizedResources.GetFormattedString("UnzipFailed", locale, this.args);
                case ErrorCode.RunProcessFailed: return LocalizedResources.GetFormattedString("RunProcessFailed", locale, this.args);
                case ErrorCode.NoLicense: return LocalizedResources.GetFormattedString("NoLicense", locale, this.args);
                case ErrorCode.IndexXmlCreationFailed: return LocalizedResources.GetFormattedString("IndexXmlCreationFailed", locale, this.args);
                case ErrorCode.ConnectionToJobServerFailed: return LocalizedResources.GetFormattedString("ConnectionToJobServerFailed", locale, this.args);
                case ErrorCode.ProcessKilled: return LocalizedResources.GetFormattedString("BodyJobKilled", locale, this.args);
                case ErrorCode.PrinterNotConfigured: return LocalizedResources.GetFormattedString("PrinterNotConfigured", locale, this.args);
                case ErrorCode.PlotFailed: return LocalizedResources.GetFormattedString("PlotFailed", locale, this.args);
                case ErrorCode.ApplicationError: return LocalizedResources.GetFormattedString("ApplicationReturnedError", locale, this.args);
                default:
                   // NoError, InternalError and any code without its own case, including an
                   // unnamed integer, all fall back to the "InternalError" resource with whatever
                   // arguments were stored.
                   return LocalizedResources.GetFormattedString("InternalError", locale, this.args);
            }
        }

        //--------------------------------------------------------

        #endregion Localization
    }
}
