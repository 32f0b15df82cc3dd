/*
 * Describes a job to be created: type, naming, owner, notification endpoint, locale, priority and
 * limits. Job's constructor copies these fields into the new job. The constructors chain down to
 * the five-argument one, which fills in defaults. The name is "anonymous" when only a type is
 * given, the locale becomes the current culture's two-letter language, and result data is switched
 * on.
 */
using GalbeRel.AutomationCore.Utilities;
using System;
using System.Xml.Serialization;

namespace GalbeRel.JobServer.Types
{
    [Serializable]
    public class JobDescriptor
    {
        private string type;
        private string name;
        private string description;
        private string owner;
        private string notification;
        private string locale;

        private int priority;
        private bool hasResultData;

        private int maxRuntimeInSeconds;
        private int purgeResultAfterMinutes;

        /// <summary>
        /// The parameterless form gives a null type and the name "anonymous".
        /// </summary>
        public JobDescriptor() : this(null)
        {
        }

        public JobDescriptor(string type) : this(type, "anonymous")
        {
        }

        public JobDescriptor(string type, string name) : this(type, name, null, null)
        {
        }

        public JobDescriptor(string type, string name, string description, string owner) : this(type, name, description, owner, null)
        {
        }

        public JobDescriptor(string type, string name, string description, string owner, string locale)
        {
            this.type        = type;
            this.name        = name;
            this.description = description;            
            this.owner       = owner;
            // A locale that Strings.IsEmpty reports as empty is replaced by the current culture's
            // two-letter language; under de-DE this gives "de".
            this.locale      = !Strings.IsEmpty(locale) ? locale : System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            // Result data is on by default, while priority, maximum runtime and purge time stay 0
            // until set.
            hasResultData    = true;
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public string Notification
        {
            get { return notification; }
            set { notification = value; }
        }

        public string Locale
        {
            get { return locale; }
            set { locale = value; }
        }

        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        public bool HasResultData
        {
            get { return hasResultData; }
            set { hasResultData = value; }
        }

        public int MaxRuntimeInSeconds
        {
            get { return maxRuntimeInSeconds; }
            set { maxRuntimeInSeconds = value; }
        }

        /// <summary>
        /// A value of 0 or less means CleanupEndedJobs never purges the job.
        /// </summary>
        public int PurgeResultAfterMinutes
        {
            get { return purgeResultAfterMinutes; }
            set { purgeResultAfterMinutes = value; }
        }
    }
}
