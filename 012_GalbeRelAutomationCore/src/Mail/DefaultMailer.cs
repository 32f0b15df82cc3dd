using System.Collections.Generic;
using System.Net.Mail;
using System.Text;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Mail
{
    /// <summary>
    /// This implementation sends emails using whatever SMTP server
    /// is specified.
    /// </summary>
    public class DefaultMailer: IMailer
    {
        /// Constructors

        public DefaultMailer()
        {
        }

        /// API

        /// <summary>
        /// Creates a new mail message
        /// </summary>
        /// <param name="sender">the sender of the email</param>
        /// <param name="toRecipients">the recipients email addresses</param>
        /// <param name="ccRecipients">the carbon copy email addresses</param>
        /// <param name="bccRecipients">the blind carbon copy email addresses</param>
        /// <param name="subject">mail subject</param>
        /// <param name="body">mail body text</param>
        /// <param name="attachedFiles">strings with full filenames</param>
        /// <returns></returns>
        public MailMessage CreateMessage(MailAddress sender, 
            List<MailAddress> toRecipients, List<MailAddress> ccRecipients, 
            List<MailAddress> bccRecipients, string subject,  string body, 
            List<string> attachedFiles)
        {
            // The message holds attachment file handles; callers should dispose it after sending.
            MailMessage message = new MailMessage();

            // A null sender leaves From unset; SmtpClient.Send then relies on the configured
            // default and throws if there is none.
            message.From = sender;

            CopyList(toRecipients, message.To);
            CopyList(ccRecipients, message.CC);
            CopyList(bccRecipients, message.Bcc);

            // UTF-8 for the subject and body so non-ASCII text survives transport.
            message.SubjectEncoding = Encoding.UTF8;
            message.Subject = subject;

            message.BodyEncoding = Encoding.UTF8;
            message.Body = body;

            // Attachment opens each file now; a missing file throws FileNotFoundException from
            // CreateMessage.
            addFileAttachments(message, attachedFiles);

            return message;
        }

        /// <summary>
        /// Implementation of the mail send.
        /// </summary>
        /// <param name="smtpHost"></param>
        /// <param name="smtpPort"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        protected virtual bool DoSendMail(string smtpHost, int smtpPort, MailMessage message)
        {
            // Create the SmtpClient for the given host and port.
            SmtpClient smtpClient = new SmtpClient(smtpHost, smtpPort);

            // Set up the credentials of the account that will be used to log into the SMTP server
            // Mono has no default (Windows) credentials and refuses them; there the mail goes
            // without credentials.
            try { smtpClient.UseDefaultCredentials = true; } catch (System.NotImplementedException) { }

            // Sends the Email using the provided mail client.
            smtpClient.Send(message);

            // The client isn't disposed, so the connection is left to finalization.
            return true;
        }

        /// <summary>
        /// Send a mail message
        /// </summary>
        /// <param name="message">the mail message to be sent to recipient(s)</param>
        /// <returns>boolean indicating if the mail was sent successfully</returns>
        public bool SendMail(string smtpHost, int smtpPort, MailMessage message)
        {
            if (!IsValid(message))
                return false;

            return DoSendMail(smtpHost, smtpPort, message);
        }

        /// Helper methods

        /// Check whether the minimal set of email data has been provided
        /// and that there is a valid toRecipient.
        /// Update method when more properties are required to send a message.
        private bool IsValid(MailMessage message)
        {
            // Any one of To, CC or Bcc is enough. Sender, subject and body aren't checked.
            if (IsEmpty(message.To) && IsEmpty(message.CC) && IsEmpty(message.Bcc))
            {
                Logger.Warning("No recipients specified for mail '" + message.Subject + "'");
                return false;
            }

            return true;
        }

        private static bool IsEmpty(MailAddressCollection addresses)
        {
            return (addresses == null) || (addresses.Count == 0);
        }

        private static void CopyList(List<MailAddress> sourceList, MailAddressCollection targetCollection)
        {
            if (sourceList == null)
                return;

            foreach (MailAddress a in sourceList)
                targetCollection.Add(a);

        }

        private static void addFileAttachments(MailMessage message, List<string> fileNameList)
        {
            if (fileNameList == null)
                return;

            foreach (string fileName in fileNameList)
            {
                // The path must exist at creation time; a relative path resolves against the
                // current directory.
                Attachment data = new Attachment(fileName);
                message.Attachments.Add(data);
            }
        }
    }
}
