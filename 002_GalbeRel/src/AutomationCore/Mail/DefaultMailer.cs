/*
 * Builds a MailMessage from a sender, three optional recipient lists, a subject, a body and
 * attachment file paths, then sends it over SMTP. SendMail refuses a message that has no recipient
 * at all. The actual transport is the virtual DoSendMail, so subclasses can replace it while the
 * recipient check stays in place.
 */
using System;
using System.Collections.Generic;
using System.Net.Configuration;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Persistence;

namespace GalbeRel.AutomationCore.Mail
{
    public class DefaultMailer : IMailer
    {
        public DefaultMailer()
        {
        }

        /// <summary>
        /// Any of the lists may be null and is then skipped, so a message can be built with only To
        /// recipients, or with none.
        /// </summary>
        public MailMessage CreateMessage(MailAddress sender, List<MailAddress> toRecipients,
            List<MailAddress> ccRecipients, List<MailAddress> bccRecipients,
            String subject, String body,
            List<String> attachedFiles)
        {
            MailMessage message = new MailMessage();
            message.From = sender;
            CopyList(toRecipients, message.To);
            CopyList(ccRecipients, message.CC);
            CopyList(bccRecipients, message.Bcc);
            // qplib/5112: 
            // The application must specialize subjectEncoding and bodyEncoding,
            // depending on people's language; no default given in .NET API

            // sets the Encoding to be used for MailMessage.Subject.
            // default is ASCII but since CC language is international this is not good !
            message.SubjectEncoding = Encoding.UTF8;
            message.Subject = subject;

            // sets the Encoding to be used for MailMessage.Body.
            // default is ASCII but since CC language is international this is not good !
            message.BodyEncoding = Encoding.UTF8;
            message.Body = body;

            addFileAttachments(message, attachedFiles);

            return message;
        }

        /// <summary>
        /// Uses the current Windows account's credentials. It returns true once Send returns; SMTP
        /// failures are thrown to the caller, not turned into false.
        /// </summary>
        protected virtual bool DoSendMail(String smtpHost, int smtpPort, MailMessage message)
        {
            SmtpClient client = new SmtpClient(smtpHost, smtpPort);
            client.UseDefaultCredentials = true;
            client.Send(message);
            return true;
        }

        /// <summary>
        /// Returns false without contacting the server when validation fails.
        /// </summary>
        public bool SendMail(String smtpHost, int smtpPort, MailMessage message)
        {
            if (!IsValid(message))
            {
                return false;
            }
            return DoSendMail(smtpHost, smtpPort, message);
        }

        private bool IsValid(MailMessage message)
        {
            // A message is rejected only when To, CC and Bcc are all empty; a single address in
            // any of them is enough.
            if (IsEmpty(message.To) && IsEmpty(message.CC) && IsEmpty(message.Bcc))
            {
                Logger.Warning("No recipients specified for mail '" + message.Subject + "'");
                return false;
            }
            return true;
        }

        private static bool IsEmpty(MailAddressCollection addresses)
        {
            return (addresses == null || addresses.Count == 0);
        }

        /// <summary>
        /// Addresses are added one by one, so duplicates in the source list stay duplicated in the
        /// message.
        /// </summary>
        private static void CopyList(List<MailAddress> sourceList, MailAddressCollection targetCollection)
        {
            if (sourceList == null)
            {
                return;
            }
            foreach (MailAddress address in sourceList)
            {
                targetCollection.Add(address);
            }
        }

        /// <summary>
        /// Each path becomes a file attachment by name, and a null list adds none.
        /// </summary>
        private static void addFileAttachments(MailMessage message, List<string> fileNameList)
        {
            if (fileNameList != null)
            {
                foreach (String fileName in fileNameList)
                {
                    Attachment attachment = new Attachment(fileName);
                    message.Attachments.Add(attachment);                    
                }
            }
        }
    }
}
