/*
 * CreateMessage assembles a MailMessage from a sender, to, cc and bcc lists, subject, body and
 * attachment paths; SendMail sends it through a given SMTP host and port, returning a bool.
 */
using System.Collections.Generic;
using System.Net.Mail;

namespace GalbeRel.AutomationCore.Mail
{
    public interface IMailer
    {
        MailMessage CreateMessage(
            MailAddress sender,
            List<MailAddress> toRecipients,
            List<MailAddress> ccRecipients,
            List<MailAddress> bccRecipients,
            string subject,
            string body,
            List<string> attachedFiles);
        bool SendMail(string smtpHost, int port, MailMessage message);
    }
}
