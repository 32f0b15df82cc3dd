/*
 * Serializable description of a job: type, name, owner, notification, locale, priority, result
 * handling and time limits. The constructors chain down to the five-argument one, which fills the
 * defaults.
 */
using System;

using GalbeRel.AutomationCore.Utilities;
using System.Globalization;

namespace GalbeRel.JobServer.Types
{
	[Serializable]
	public class JobDescriptor
	{
		/// <summary>
		/// Priority, maximum runtime and purge time are never set by a constructor, so they start
		/// at 0.
		/// </summary>
		private string  type;
		private string  name;
		private string  description;
		private string  owner;
		private string  notification;
		private string  locale;
		private int     priority;
		private bool    hasResultData;
		private int		maxRuntimeInSeconds;
		private int		purgeResultAfterMinutes;
		
		#region construction
		/// <summary>
		/// Gives a null type, the name "anonymous" and null description and owner; also used when
		/// the descriptor is deserialized.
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

		/// <summary>
		/// The locale falls back to the current culture's two-letter language code when
		/// Strings.IsEmpty reports the given value as empty, as for the null passed by the shorter
		/// constructors; under a de-DE culture this gives "de". Result data is assumed by default.
		/// </summary>
		public JobDescriptor(string type, string name, string description, string owner, string locale)
		{
			this.type = type;
			this.name = name;
			this.description = description;
			this.owner = owner;
			this.locale = !Strings.IsEmpty(locale) ? locale : CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			this.hasResultData = true;
		}
		#endregion
		
		#region public properties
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
			get { return this.notification; }
			set { this.notification = value; }
		}

		/// <summary>
		/// The setter stores the value as given, with no fallback to the current culture.
		/// </summary>
		public string Locale
		{
			get { return this.locale; }
			set { this.locale = value; }
		}

		public int Priority
		{
			get { return priority; }
			set { priority = value; }
		}

		public bool HasResultData
		{
			get { return this.hasResultData; }
			set { this.hasResultData = value; }
		}

		public int MaxRuntimeInSeconds
		{
			get { return this.maxRuntimeInSeconds; }
			set { this.maxRuntimeInSeconds = value; }
		}

		public int PurgeResultAfterMinutes
		{
			get { return this.purgeResultAfterMinutes; }
			set { this.purgeResultAfterMinutes = value; }
		}
		#endregion
	}
}
