/*
 * Serializable copy of an event log entry, keeping its type, message and the time it was
 * generated.
 */
using System;
using System.Diagnostics;


namespace GalbeRel.AutomationCore.Logging
{
	[Serializable]
	public class EventLogEntry
	{
		private EventLogEntryType type;
		private long date;
		private string message;

		public EventLogEntry()
		{
		}

		public EventLogEntry(System.Diagnostics.EventLogEntry logEntry)
		{
			type = logEntry.EntryType;
			date = logEntry.TimeGenerated.Ticks;
			message = logEntry.Message;
		}

		public System.Diagnostics.EventLogEntryType Type
		{
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// The time is stored as ticks, so a round trip keeps the value but returns it with
		/// DateTimeKind.Unspecified.
		/// </summary>
		public DateTime Date
		{
			get 
			{
				return new DateTime(date);
			}
			set 
			{
				date = value.Ticks;
			}
		}

		public string Message
		{
			get { return message; }
			set { message = value; }
		}
	}
}
