/*
 * Sends a notification e-mail about a job's outcome on its own thread. SendNotification wraps the
 * target, the job, the job database and the server configuration in a MailNotifier and starts a
 * thread that runs Run, so the caller does not wait for the mail. Run decides from the job status
 * whether to send at all and builds a localized subject and body. It adds the output and log files
 * as attachments when the target asks for them, then sends through a mailer from the configured
 * factory. The target's SMTP host and port take priority over the server configuration.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text;
using System.Threading;
using GalbeRel.JobServer.Persistence;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Mail;
using GalbeRel.AutomationCore.Threading;
using System.IO;
using GalbeRel.JobServer.Localization;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.JobServer.Notification
{
    class MailNotifier
    {
        MailNotificationURL notificationURL;
        Job job;
        IJobDatabase jobDatabase;
        JobServerConfiguration serverConfiguration;

        #region Consructor
        private MailNotifier(MailNotificationURL notificationURL, Job job, IJobDatabase jobDatabase, JobServerConfiguration serverConfiguration)
        {
            this.notificationURL = notificationURL;
            this.job = job;
            this.jobDatabase = jobDatabase;
            this.serverConfiguration = serverConfiguration;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Returns as soon as the thread starts, so failures in sending are not reported to the
        /// caller.
        /// </summary>
        internal static void SendNotification(MailNotificationURL notificationURL, Job job, IJobDatabase jobDatabase, JobServerConfiguration serverConfiguration)
        {
            MailNotifier mailNotifier = new MailNotifier(notificationURL, job, jobDatabase, serverConfiguration);
            Thread thread = ThreadFactory.GetInstance().CreateSafeThread("Mail Sender", mailNotifier.Run);
            thread.Start();
        }
        #endregion

        #region Private methods
        internal void Run()
        {
            if (notificationURL == null)
            {
                return;
            }

            // Return if SendOnSuccess == False, and task was successfull
            if (!notificationURL.SendOnSuccess && job.Status == JobStatus.Finished)
            {
                return;
            }

            // Create subject and body
            string subject = null;
            StringBuilder body = new StringBuilder();
            // The Job class offers no other way out of this method early; any status not listed
            // here leaves the subject null, and no mail is sent.
            switch (job.Status)
            {
                case JobStatus.Failed:
                    subject = LocalizedResources.GetFormattedString("SubjectJobFailed", job.Locale, job.Name);
                    body.AppendLine(LocalizedResources.GetFormattedString("BodyJobFailed", job.Locale, job.Name));
                    if (job.Message != null)
                    {
                        body.AppendLine("");
                        body.AppendLine(LocalizedResources.GetFormattedString("BodyReasonDescription", job.Locale, job.Message));
                    }
                    break;
                case JobStatus.Finished:
                    subject = LocalizedResources.GetFormattedString("SubjectJobSuccess", job.Locale, job.Name);
                    body.AppendLine(LocalizedResources.GetFormattedString("BodyJobSuccess", job.Locale, job.Name));
                    break;
                case JobStatus.FailedToStart:
                    subject = LocalizedResources.GetFormattedString("SubjectJobFailed", job.Locale, job.Name);
                    body.AppendLine(LocalizedResources.GetFormattedString("BodyServiceStartFailed", job.Locale, job.Name, job.Type));
                    break;
                case JobStatus.Killed:
                    subject = LocalizedResources.GetFormattedString("SubjectJobKilled", job.Locale, job.Name);
                    body.AppendLine(LocalizedResources.GetFormattedString("BodyJobKilled", job.Locale, job.Name));
                    break;
            }

            // Return if not subject created. Don't send email
            if (subject == null)
            {
                return;
            }

            // Send mail
            Logger.Information(String.Format("Sending notification to {0} ...", notificationURL.RecipientList));

            // Get attachments
            List<string> attachments = new List<string>();
            // Output data is attached only for finished jobs, while the log file below needs only
            // HasEnded, so failed jobs can still send their log.
            if (notificationURL.AttachResults &&
                job.Status.Equals(JobStatus.Finished) &&
                job.OutputData != null)
            {
                FileInfo outputData = jobDatabase.FileManager.GetFile(job.OutputData);
                if (outputData.Exists)
                {
                    attachments.Add(outputData.FullName);
                }
                else
                {
                    Logger.Warning("Couldn't attach output file " + outputData.FullName);
                }
            }
            if (notificationURL.AttachLogFile &&
                job.HasEnded &&
                job.LogFile != null)
            {
                FileInfo logFile = jobDatabase.FileManager.GetFile(job.LogFile);
                if (logFile.Exists)
                {
                    attachments.Add(logFile.FullName);
                }
                else
                {
                    Logger.Warning("Couldn't attach log file " + logFile.FullName);
                }
            }

            // Get sender, host name to send the mail
            MailAddress sender = GetSender();
            // A null host or port 0 on the target means "not set", so the server-wide SMTP
            // settings are used instead.
            string host = notificationURL.SmtpHost != null ? notificationURL.SmtpHost : serverConfiguration.SmtpHost;
            int port = notificationURL.SmtpPort != 0 ? notificationURL.SmtpPort : serverConfiguration.SmtpPort;

            // Create and send mail
            IMailer mailer = serverConfiguration.Classes.MailerFactory.CreateMailer();
            // The using block disposes the message after sending, which also releases the
            // attachment files it opened.
            using (MailMessage mail = mailer.CreateMessage(sender, null, null, notificationURL.Recipients, subject, body.ToString(), attachments))
            {
                mailer.SendMail(host, port, mail);
            }
        }


        /// <summary>
        /// The sender address is built from the local host name, so mails from different servers
        /// show different sender domains.
        /// </summary>
        private static MailAddress GetSender()
        {
            string senderHost = "Task_Agent@" + LocalHost.GetInstance().GetHostName();
            string senderDisplayName = "Model Manager Task Agent";
            return new MailAddress(senderHost, senderDisplayName, Encoding.UTF8);
        }
        #endregion
    }
}
