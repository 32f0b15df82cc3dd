/*
 * Sends an e-mail about a job that has ended. SendNotification wraps the arguments in an instance
 * and runs Run on a thread from ThreadFactory, so the caller does not wait for SMTP. Run chooses a
 * subject and body from the job status and adds optional attachments from the job database file
 * manager. It picks SMTP settings from the notification URL or the server configuration, then
 * sends through the configured mailer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Threading;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Mail;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Configuration;
using GalbeRel.JobServer.Localization;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Notification
{
    /// <summary>
    /// Sends a notification e-mail about the state of a job in a separate thread.
    /// </summary>
    class MailNotifier
    {
        /// <summary>
        /// Per-notification settings: recipients, flags, and optional SMTP overrides.
        /// </summary>
        private MailNotificationURL notificationURL;
        private Job job;
        private IJobDatabase jobDatabase;
        private JobServerConfiguration serverConfiguration;

        private MailNotifier(MailNotificationURL notificationURL, Job job, IJobDatabase jobDatabase,
                             JobServerConfiguration serverConfiguration)
        {
            this.notificationURL = notificationURL;
            this.job = job;
            this.jobDatabase = jobDatabase;
            this.serverConfiguration = serverConfiguration;
        }

        /// <summary>
        /// Returns once the mail thread has started. Any failure while sending happens on that
        /// thread.
        /// </summary>
        internal static void SendNotification(MailNotificationURL notificationURL, Job job, IJobDatabase jobDatabase,
                                              JobServerConfiguration serverConfiguration)
        {
            MailNotifier mailNotifier = new MailNotifier(notificationURL, job, jobDatabase, serverConfiguration);
            Thread thread = ThreadFactory.GetInstance().CreateSafeThread("Mail Sender", new ThreadStart(mailNotifier.Run));
            thread.Start();
        }

        internal void Run()
        {
            // A null URL sends nothing.
            if (notificationURL == null)
            {
                return;
            }
            // Successful jobs are mailed only when SendOnSuccess is set. Failed, killed and
            // not-started jobs are always eligible.
            if (!notificationURL.SendOnSuccess && job.Status == JobStatus.Finished)
            {
                return;
            }
            string subject = null;
            StringBuilder buffer = new StringBuilder();

            // Only Failed, Finished, FailedToStart and Killed produce a subject. Any other status
            // leaves it null and ends the method below.
            switch (job.Status)
            {
                case JobStatus.Failed:
                    subject = LocalizedResources.GetFormattedString("SubjectJobFailed", job.Locale, job.Name);
                    buffer.AppendLine(LocalizedResources.GetFormattedString("BodyJobFailed", job.Locale, job.Name));
                    // The reason is added after a blank line, and only when the job has a message.
                    if (job.Message != null)
                    {
                        buffer.AppendLine("");
                        buffer.AppendLine(LocalizedResources.GetFormattedString("BodyReasonDescription", job.Locale, job.Message));
                    }
                    break;
                case JobStatus.Finished:
                    subject = LocalizedResources.GetFormattedString("SubjectJobSuccess", job.Locale, job.Name);
                    buffer.AppendLine(LocalizedResources.GetFormattedString("BodyJobSuccess", job.Locale, job.Name));
                    break;
                case JobStatus.FailedToStart:
                    subject = LocalizedResources.GetFormattedString("SubjectJobFailed", job.Locale, job.Name);
                    // The not-started body also names the job type, unlike the other bodies.
                    buffer.AppendLine(LocalizedResources.GetFormattedString("BodyServiceStartFailed", job.Locale, job.Name, job.Type));
                    break;
                case JobStatus.Killed:
                    subject = LocalizedResources.GetFormattedString("SubjectJobKilled", job.Locale, job.Name);
                    buffer.AppendLine(LocalizedResources.GetFormattedString("BodyJobKilled", job.Locale, job.Name));
                    break;
            }
            if (subject == null)
            {
                return;
            }
            Logger.Information(string.Format("Sending notification to {0} ...", notificationURL.RecipientList));

            List<string> fileNameList = new List<string>();
            // Output is attached only for finished jobs with the AttachResults flag set. A missing
            // file is logged and the mail is still sent without it.
            if (notificationURL.AttachResults && job.Status.Equals(JobStatus.Finished) && job.OutputData != null)
            {
                FileInfo outputFile = jobDatabase.FileManager.GetFile(job.OutputData);
                if (outputFile.Exists)
                {
                    fileNameList.Add(outputFile.FullName);
                }
                else
                {
                    Logger.Warning("Couldn't attach output file " + outputFile.FullName);
                }
            }
            // The log file is attached for any ended job when AttachLogFile is set. A missing file
            // is only logged.
            if (notificationURL.AttachLogFile && job.HasEnded && job.LogFile != null)
            {
                FileInfo logFile = jobDatabase.FileManager.GetFile(job.LogFile);
                if (logFile.Exists)
                {
                    fileNameList.Add(logFile.FullName);
                }
                else
                {
                    Logger.Warning("Couldn't attach log file " + logFile.FullName);
                }
            }

            MailAddress sender = GetSender();
            // A null host or a port of 0 on the notification falls back to the server
            // configuration values.
            string smtpHost = notificationURL.SmtpHost != null ? notificationURL.SmtpHost : serverConfiguration.SmtpHost;
            int smtpPort = notificationURL.SmtpPort != 0 ? notificationURL.SmtpPort : serverConfiguration.SmtpPort;

            IMailer mailer = serverConfiguration.Classes.MailerFactory.CreateMailer();
            // The using block disposes the message after sending, which releases any attachment
            // files it holds open.
            using (MailMessage message = mailer.CreateMessage(sender, null, null, notificationURL.Recipients, subject, buffer.ToString(), fileNameList))
            {
                mailer.SendMail(smtpHost, smtpPort, message);
            }
        }

        /// <summary>
        /// Returns a mail address the notification e-mails should be sent from.
        /// </summary>
        private static MailAddress GetSender()
        {
            // The sender address is derived from the local host name, so it differs from machine
            // to machine.
            string address = "Task_Agent@" + LocalHost.GetInstance().GetHostName();
            string displayName = "Model Manager Task Agent";
            return new MailAddress(address, displayName, System.Text.Encoding.UTF8);
        }
    }
}
