/*
 * Represents a mail notification target as a mailto-style string of the form scheme, recipients,
 * then '?' and '&'-separated key=value options, and converts between that string and an object.
 * Parse splits the string at '?', hands the part before it to ParseRecipientList, and feeds each
 * '&'-separated argument to ParseArgument, which sets the SMTP server or one of three flags on the
 * new instance. ToString writes the same keys back out, leaving out the smtpserver key when no
 * host is set. Unset values stay at null host, port 0 and false flags.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Notification
{
    public class MailNotificationURL
    {
        /// <summary>
        /// Holds only addresses that MailAddress accepted; Parse never builds an instance with an
        /// empty list.
        /// </summary>
        private List<MailAddress> recipients;
        private string smtpHost;
        private int smtpPort;
        private bool attachResults;
        private bool attachLogFile;
        private bool sendOnSuccess;
        public static readonly string MAILTO_SCHEME = "mailto";
        public static readonly string SMTP_SERVER_KEY = "smtpserver";
        public static readonly string ATTACH_RESULTS_KEY = "attachResults";
        public static readonly string ATTACH_LOG_FILE_KEY = "attachlogfile";
        public static readonly string SEND_ON_SUCCESS_KEY = "sendonsuccess";

        /// <summary>
        /// Private so that instances come only from CreateInstance or Parse, both of which supply
        /// at least one recipient.
        /// </summary>
        private MailNotificationURL(List<MailAddress> recipients)
        {
            this.recipients = recipients;
            smtpHost = null;
            smtpPort = 0;
            attachResults = false;
            attachLogFile = false;
            sendOnSuccess = false;
        }

        public List<MailAddress> Recipients
        {
            get { return recipients; }
        }

        public string SmtpHost
        {
            set { smtpHost = value; }
            get { return smtpHost; }
        }

        public int SmtpPort
        {
            set { smtpPort = value; }
            get { return smtpPort; }
        }

        public bool AttachResults
        {
            set { attachResults = value; }
            get { return attachResults; }
        }

        public bool AttachLogFile
        {
            set { attachLogFile = value; }
            get { return attachLogFile; }
        }

        public bool SendOnSuccess
        {
            set { sendOnSuccess = value; }
            get { return sendOnSuccess; }
        }

        /// <summary>
        /// Joins the addresses with ';' and returns null for an empty list, because the separator
        /// is added only once the string is non-null.
        /// </summary>
        public string RecipientList
        {
            get
            {
                string recipientList = null;
                foreach (MailAddress recipient in recipients)
                {
                    if (recipientList != null)
                    {
                        recipientList += ";";
                    }
                    recipientList += recipient.ToString();
                }
                return recipientList;
            }
        }

        /// <summary>
        /// For one recipient, host "smtp" and port 25, the result reads
        /// mailto:recipient?smtpserver=smtp:25&amp;attachResults=True&amp;attachlogfile=False&amp;sendonsuccess=False.
        /// The booleans print as "True"/"False", and ParseBool maps them back to the same values.
        /// </summary>
        public override string ToString()
        {
            string urlString = MAILTO_SCHEME + ":";
            urlString += RecipientList;
            urlString += "?";
            if (smtpHost != null)
            {
                urlString += SMTP_SERVER_KEY + "=" + smtpHost + ":" + smtpPort;
                urlString += "&";
            }
            urlString += ATTACH_RESULTS_KEY + "=" + attachResults;
            urlString += "&";
            urlString += ATTACH_LOG_FILE_KEY + "=" + attachLogFile;
            urlString += "&";
            urlString += SEND_ON_SUCCESS_KEY + "=" + sendOnSuccess;
            return urlString;
        }

        /// <summary>
        /// The MailAddress constructor throws when the recipient is not a valid address, so no
        /// instance is returned in that case.
        /// </summary>
        public static MailNotificationURL CreateInstance(string recipient,
                                                         string smtpHost,
                                                         int smtpPort,
                                                         bool attachResults,
                                                         bool attachLogFile,
                                                         bool sendOnSuccess)
        {
            List<MailAddress> recipients = new List<MailAddress>();
            recipients.Add(new MailAddress(recipient));
            return new MailNotificationURL(recipients)
            {
                SmtpHost = smtpHost,
                SmtpPort = smtpPort,
                attachResults = attachResults,
                AttachLogFile = attachLogFile,
                SendOnSuccess = sendOnSuccess,
            };
        }

        /// <summary>
        /// Returns null on empty input or when no valid recipient is left, and logs a warning in
        /// the second case. Any text after a second '?' is ignored.
        /// </summary>
        public static MailNotificationURL Parse(string notificationString)
        {
            if (Strings.IsEmpty(notificationString))
            {
                return null;
            }

            // Split into recipient list and arguments
            string[] parts = notificationString.Split('?');

            // Parse recipient list
            List<MailAddress> recipients = ParseRecipientList(parts[0]);
            if (recipients == null || recipients.Count == 0)
            {
                Logger.Warning("Mail notification : No recipients specified");
                return null;
            }

            // Create notificationURL with recipients
            MailNotificationURL notificationURL = new MailNotificationURL(recipients);

            // Parse arguments
            if (parts.Length > 1)
            {
                // Arguments are handled in order, so a repeated key ends with the last value.
                // Parse ignores whether each argument succeeded.
                foreach (string argument in parts[1].Split('&'))
                {
                    ParseArgument(argument, notificationURL);
                }
            }

            // Return the mail notification URL
            return notificationURL;
        }

        private static List<MailAddress> ParseRecipientList(string recipients)
        {
            if (Strings.IsEmpty(recipients))
            {
                return null;
            }

            //remove 'mailto:'
            if (recipients.StartsWith(MAILTO_SCHEME + ":", StringComparison.OrdinalIgnoreCase))
            {
                // Skips the seven characters of "mailto:" that the check above matched in any
                // case.
                recipients = recipients.Substring(7);
            }

            List<MailAddress> recipientAddresses = new List<MailAddress>();
            string[] arr = recipients.Split(new char[] { ';', ',', ' ' });
            foreach (string rec in arr)
            {
                try
                {
                    var mail = new MailAddress(rec);
                    recipientAddresses.Add(mail);
                }
                catch (Exception)
                {
                    // An address that is not valid is logged and dropped, so the other recipients
                    // are still used.
                    Logger.Warning("Invalid mail address '" + rec + "'");
                    continue;
                }
            }
            return recipientAddresses;
        }

        /// <summary>
        /// Returns false for an empty argument, an unknown key, or a pair that is not exactly
        /// key=value; a value that itself holds '=' splits into three parts and is rejected. For
        /// the flag keys the result is the parsed flag, so a valid "false" also returns false.
        /// </summary>
        private static bool ParseArgument(string argument, MailNotificationURL notificationURL)
        {
            if (Strings.IsEmpty(argument))
            {
                return false;
            }

            string[] keyValuePair = argument.Split('=');
            if (IsValidPair(keyValuePair))
            {
                if (Strings.EqualsIgnoreCase(keyValuePair[0], SMTP_SERVER_KEY))
                {
                    return ParseSmtpServer(keyValuePair[1], notificationURL);
                }
                else if (Strings.EqualsIgnoreCase(keyValuePair[0], ATTACH_RESULTS_KEY))
                {
                    return notificationURL.AttachResults = ParseBool(ATTACH_RESULTS_KEY, keyValuePair[1]);
                }
                else if (Strings.EqualsIgnoreCase(keyValuePair[0], ATTACH_LOG_FILE_KEY))
                {
                    return notificationURL.AttachLogFile = ParseBool(ATTACH_LOG_FILE_KEY, keyValuePair[1]);
                }
                else if (Strings.EqualsIgnoreCase(keyValuePair[0], SEND_ON_SUCCESS_KEY))
                {
                    return notificationURL.SendOnSuccess = ParseBool(SEND_ON_SUCCESS_KEY, keyValuePair[1]);
                }
            }
            Logger.Warning("Invalid key/value pair " + argument);
            return false;
        }

        /// <summary>
        /// For "smtp:2525" the host becomes "smtp" and the port 2525. With no port part the port
        /// stays at 0, which MailNotifier reads as "use the server default".
        /// </summary>
        private static bool ParseSmtpServer(string smtpServer, MailNotificationURL notificationURL)
        {
            // Parse smtp server:port
            string[] parts = smtpServer.Split(':');
            string host = parts.Length > 0 ? parts[0] : null;
            string port = parts.Length > 1 ? parts[1] : null;
            if (!Strings.IsEmpty(host))
            {
                notificationURL.SmtpHost = host;
            }
            if (!Strings.IsEmpty(port))
            {
                try
                {
                    // If the port is not a number, the host set above is kept and only the port
                    // stays unchanged.
                    notificationURL.SmtpPort = Int32.Parse(parts[1]);
                }
                catch (Exception)
                {
                    Logger.Error("Invalid SMPT port " + port);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts true/yes and false/no; any other value is logged and counts as false.
        /// </summary>
        private static bool ParseBool(string key, string value)
        {
            if (Strings.EqualsIgnoreCase(value, "true") || Strings.EqualsIgnoreCase(value, "yes"))
            {
                return true;
            }
            else if (Strings.EqualsIgnoreCase(value, "false") || Strings.EqualsIgnoreCase(value, "no"))
            {
                return false;
            }
            Logger.Warning("Illegal value for " + key + " : " + value);
            return false;
        }

        private static bool IsValidPair(string[] strings)
        {
            return (strings.Length == 2 && !Strings.IsEmpty(strings[0]) && !Strings.IsEmpty(strings[1]));
        }
    }
}
