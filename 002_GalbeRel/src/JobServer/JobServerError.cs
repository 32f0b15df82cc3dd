/*
 * Holds a numeric error code and its format arguments, and turns them into a localized message.
 * Instances come from the Create factories or the InternalError property, or from subclasses
 * through the protected constructor. GetLocalizedMessage maps each known code to a resource key
 * and passes the stored arguments to LocalizedResources.GetFormattedString.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.Localization;

namespace GalbeRel.JobServer
{
    public class JobServerError
    {
        /// <summary>
        /// Stored as an int and cast back to ErrorCode on every read.
        /// </summary>
        private int errorCode;

        /// <summary>
        /// Format arguments for the localized message. They are null when created through
        /// Create(code).
        /// </summary>
        private object[] args;

        protected JobServerError(int errorCode, params object[] args)
        {
            this.errorCode = errorCode;
            this.args = args;
        }

        public ErrorCode ErrorCode
        {
            get { return (ErrorCode)errorCode; }
        }

        /// <summary>
        /// Builds a new instance on every read, with the local host name as its only format
        /// argument.
        /// </summary>
        public static JobServerError InternalError
        {
            get
            {
                return JobServerError.Create(ErrorCode.InternalError,
                    LocalHost.GetInstance().GetHostName());
            }
        }

        public static JobServerError Create(ErrorCode code)
        {
            // A null literal passed to a params object[] parameter binds as the array itself, so
            // args ends up null and not a one-element array.
            return new JobServerError((int)code, null);
        }

        public static JobServerError Create(ErrorCode code, params object[] args)
        {
            return new JobServerError((int)code, args);
        }

        /// <summary>
        /// Virtual, so subclasses can replace the mapping. Two keys differ from the code names:
        /// ProcessKilled uses "BodyJobKilled" and ApplicationError uses "ApplicationReturnedError".
        /// Any code not listed, InternalError included, falls through to the "InternalError" key.
        /// </summary>
        public virtual string GetLocalizedMessage(string locale)
        {
            switch (ErrorCode)
            {
                case ErrorCode.InputDataInvalid:
                    return LocalizedResources.GetFormattedString("InputDataInvalid", locale, args);
                case ErrorCode.NoOutputFilesFound:
                    return LocalizedResources.GetFormattedString("NoOutputFilesFound", locale, args);
                case ErrorCode.DownloadFailed:
                    return LocalizedResources.GetFormattedString("DownloadFailed", locale, args);
                case ErrorCode.UploadFailed:
                    return LocalizedResources.GetFormattedString("UploadFailed", locale, args);
                case ErrorCode.ZipFailed:
                    return LocalizedResources.GetFormattedString("ZipFailed", locale, args);
                case ErrorCode.UnzipFailed:
                    return LocalizedResources.GetFormattedString("UnzipFailed", locale, args);
                case ErrorCode.RunProcessFailed:
                    return LocalizedResources.GetFormattedString("RunProcessFailed", locale, args);
                case ErrorCode.NoLicense:
                    return LocalizedResources.GetFormattedString("NoLicense", locale, args);
                case ErrorCode.IndexXmlCreationFailed:
                    return LocalizedResources.GetFormattedString("IndexXmlCreationFailed", locale, args);
                case ErrorCode.ConnectionToJobServerFailed:
                    return LocalizedResources.GetFormattedString("ConnectionToJobServerFailed", locale, args);
                case ErrorCode.ProcessKilled:
                    return LocalizedResources.GetFormattedString("BodyJobKilled", locale, args);
                case ErrorCode.PrinterNotConfigured:
                    return LocalizedResources.GetFormattedString("PrinterNotConfigured", locale, args);
                case ErrorCode.PlotFailed:
                    return LocalizedResources.GetFormattedString("PlotFailed", locale, args);
                case ErrorCode.ApplicationError:
                    return LocalizedResources.GetFormattedString("ApplicationReturnedError", locale, args);
                default:
                    return LocalizedResources.GetFormattedString("InternalError", locale, args);
            }
        }
    }
}
