/*
 * Holds mail notification settings as a mailto-style string: recipients, then '?', then
 * '&'-separated key=value options for the SMTP server, result and log attachments and sending on
 * success. Parse splits off the recipients for ParseRecipientList and hands each option to
 * ParseArgument, which dispatches to ParseSmtpServer or ParseBool; ToString writes the same format
 * back. Bad addresses and bad options are logged and skipped instead of failing the whole parse.
 * CreateInstance builds a single-recipient instance directly.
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
        /// Keys are matched case-insensitively when parsing, so "attachresults" and "attachResults"
        /// are the same option.
        /// </summary>
        public static readonly string MAILTO_SCHEME = "mailto";
        public static readonly string SMTP_SERVER_KEY = "smtpserver";
        public static readonly string ATTACH_RESULTS_KEY = "attachResults";
        public static readonly string ATTACH_LOG_FILE_KEY = "attachlogfile";
        public static readonly string SEND_ON_SUCCESS_KEY = "sendonsuccess";

        List<MailAddress> recipients;
        string smtpHost;
        int smtpPort;
        bool attachResults;
        bool attachLogFile;
        bool sendOnSuccess;

        /// <summary>
        /// Private; instances come only from CreateInstance or Parse. The defaults are no SMTP
        /// host, port 0 and all three flags off.
        /// </summary>
        MailNotificationURL(List<MailAddress> recipients)
        {
            this.recipients = recipients;

            smtpHost = null;
            smtpPort = 0;
            attachResults = false;
            attachLogFile = false;
            sendOnSuccess = false;
        }

        #region Attributes
        public List<MailAddress> Recipients
        {
            get { return recipients; }
        }
    
        public string SmtpHost
        {
            get { return smtpHost; }
            set { smtpHost = value; }
        }

        public int SmtpPort
        {
            get { return smtpPort; }
            set { smtpPort = value; }
        }

        public bool AttachResults
        {
            get { return attachResults; }
            set { attachResults = value; }
        }

        public bool AttachLogFile
        {
            get { return attachLogFile; }
            set { attachLogFile = value; }
        }

        public bool SendOnSuccess
        {
            get { return sendOnSuccess; }
            set { sendOnSuccess = value; }
        }

        public string RecipientList
        {
            get
            {
                // Addresses are joined with ';', which ParseRecipientList accepts as a separator;
                // with no recipients the result stays null.
                string recipientList = null;
                foreach (MailAddress address in recipients)
                {
                    if (recipientList != null)
                    {
                        recipientList += ";";
                    }
                    recipientList += address.ToString();
                }
                return recipientList;
            }
        }
        #endregion Attributes

        public override string ToString()
        {
            string urlString = MAILTO_SCHEME + ":";

            urlString += RecipientList;

            urlString += "?";

            // The server entry is written only when a host is set, and it includes the port even
            // when that is still 0.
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

        #region Static
        public static MailNotificationURL CreateInstance(string recipient, string smtpHost, int smtpPort, 
            bool attachResults, bool attachLogFile, bool sendOnSuccess)
        {
            List<MailAddress> recipients = new List<MailAddress>();
            // MailAddress throws for an empty or malformed address; nothing here catches it,
            // unlike the logged skip in ParseRecipientList.
            recipients.Add(new MailAddress(recipient));

            return new MailNotificationURL(recipients)
                { 
                    SmtpHost = smtpHost, SmtpPort = smtpPort,
                    attachResults = attachResults, AttachLogFile = attachLogFile, 
                    SendOnSuccess = sendOnSuccess
                };
        }

        public static MailNotificationURL Parse( string notificationString)
        {
            if (Strings.IsEmpty(notificationString))
            {
                return null;
            }

            // Only the first two parts are used, so text after a second '?' is ignored.
            string[] urlComponents = notificationString.Split(new char[] { '?' });

            List<MailAddress> recipients = ParseRecipientList(urlComponents[0]);

            // Returns null when not one address could be parsed, so callers get either no instance
            // or one with at least one recipient.
            if (recipients == null || recipients.Count == 0)
            {
                Logger.Warning("Mail notification : No recipients specified");

                return null;
            }

            MailNotificationURL instance = new MailNotificationURL(recipients);
            // Without a '?' every option keeps its default.
            if (urlComponents.Length > 1)
            {
                string[] arguments = urlComponents[1].Split(new char[] { '&' });

                foreach (string argument in arguments)
                {
                    ParseArgument(argument, instance);
                }
            }
            return instance;
        }

        static List<MailAddress> ParseRecipientList(string recipients)
        {
            if (Strings.IsEmpty(recipients))
            {
                return null;
            }

            // The scheme prefix is optional and matched case-insensitively, so a bare address list
            // also parses.
            if (recipients.StartsWith(MAILTO_SCHEME + ":", 
                System.StringComparison.OrdinalIgnoreCase))
            {
                recipients = recipients.Substring(MAILTO_SCHEME.Length + 1);
            }

            List<MailAddress> addresses = new List<MailAddress>();
            string[] addressStrings = recipients.Split(new char[] { ';', ',', ' ' });
            foreach (string addressString in addressStrings)
            {
                try
                {
                    MailAddress address = new MailAddress(addressString);
                    addresses.Add(address);
                }
                catch (Exception)
                {
                    Logger.Warning("Invalid mail address '" + addressString + "'");
                }
            }

            return addresses;
        }

        /// <summary>
        /// The return value is false for a bad pair and for a bad port, but for the three flags it
        /// is the parsed flag value itself, so "sendonsuccess=no" also returns false; Parse does
        /// not use it.
        /// </summary>
        static bool ParseArgument(string argument, MailNotificationURL notificationURL)
        {
            if (Strings.IsEmpty(argument))
            {
                return false;
            }

            // A value that itself contains '=' splits into more than two parts and is rejected by
            // IsValidPair, as is an unknown key, which falls through to the warning.
            string[] strings = argument.Split(new char[] { '=' });
            if (IsValidPair(strings))
            {
                if (Strings.EqualsIgnoreCase(strings[0], SMTP_SERVER_KEY))
                {
                    return ParseSmtpServer(strings[1], notificationURL);
                }
                else if (Strings.EqualsIgnoreCase(strings[0], ATTACH_RESULTS_KEY))
                {
                    return notificationURL.AttachResults = ParseBool(ATTACH_RESULTS_KEY, strings[1]);
                }
                else if (Strings.EqualsIgnoreCase(strings[0], ATTACH_LOG_FILE_KEY))
                {
                    return notificationURL.AttachLogFile = ParseBool(ATTACH_LOG_FILE_KEY, strings[1]);
                }
                else if (Strings.EqualsIgnoreCase(strings[0], SEND_ON_SUCCESS_KEY))
                {
                    return notificationURL.SendOnSuccess = ParseBool(SEND_ON_SUCCESS_KEY, strings[1]);
                }
            }

            Logger.Warning("Invalid key/value pair " + argument);
            return false;
        }

        static bool ParseSmtpServer(string smtpServer, MailNotificationURL notificationURL)
        {
            // Expects "host:port", for example "smtp.x.org:587" sets host smtp.x.org and port 587;
            // with no ':' only the host changes and the port keeps its previous value.
            string[] strings = smtpServer.Split(new char[] { ':' });

            string hostString = strings.Length > 0 ? strings[0] : null;
            string portString = strings.Length > 1 ? strings[1] : null;

            if (!Strings.IsEmpty(hostString))
            {
                notificationURL.SmtpHost = hostString;
            }
            if (!Strings.IsEmpty(portString))
            {
                try
                {
                    // On a non-numeric port the host set above is kept; only the port is left
                    // unchanged and false is returned.
                    notificationURL.SmtpPort = Int32.Parse(strings[1]);
                }
                catch (Exception)
                {
                    Logger.Error("Invalid SMPT port " + smtpServer);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// "true"/"yes" and "false"/"no" are accepted in any case; any other value is logged and
        /// read as false.
        /// </summary>
        static bool ParseBool(string key, string value)
        {
            if (Strings.EqualsIgnoreCase(value, "true")
                || Strings.EqualsIgnoreCase(value, "yes"))
            {
                return true;
            }
            else if (Strings.EqualsIgnoreCase(value, "false")
                     || Strings.EqualsIgnoreCase(value, "no"))
            {
                return false;
            }

            Logger.Warning("Illegal value for " + key + " : " + value);
            return false;
        }

        /// <summary>
        /// A pair needs exactly two parts, both non-empty, so "key=" and "=value" are rejected.
        /// </summary>
        static bool IsValidPair(string[] strings)
        {
            return strings.Length == 2
                && !Strings.IsEmpty(strings[0]) && !Strings.IsEmpty(strings[1]);
        }
        #endregion Static
    }
}
