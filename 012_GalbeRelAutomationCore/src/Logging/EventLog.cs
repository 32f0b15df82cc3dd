/*
 * Copies the entries of one Windows event log that come from a given source into serializable
 * EventLogEntry objects, and can create that source for writing. The parameterless constructor and
 * a null log name both give an empty list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace GalbeRel.AutomationCore.Logging
{
	public class EventLog
	{
		private List<EventLogEntry> entries;

		public EventLog()
			: this(null, null)
		{
		}

		public EventLog(string eventLogName, string groupName)
		{
			entries = new List<EventLogEntry>();
			
			if (eventLogName != null && System.Diagnostics.EventLog.Exists(eventLogName))
			{	
				System.Diagnostics.EventLog eventLog = new System.Diagnostics.EventLog(eventLogName);
				System.Diagnostics.EventLogEntryCollection logEvents = eventLog.Entries;
                foreach (System.Diagnostics.EventLogEntry logEvent in logEvents)
                {
                    // The source is compared exactly; a null groupName matches nothing.
                    if (logEvent.Source.Equals(groupName))
                        entries.Add(new EventLogEntry(logEvent));
                }
			}
		}

		public List<EventLogEntry> Entries
		{
			get { return entries; }
			set { entries = value; }
		}

		/// <summary>
		/// Registers groupName as a source of eventLogName if no log has it yet, then returns a
		/// writer bound to that source; any failure is logged and gives null.
		/// </summary>
		internal static System.Diagnostics.EventLog CreateGroup(string eventLogName, string groupName)
		{
			try
			{
				if (!System.Diagnostics.EventLog.SourceExists(groupName))
					System.Diagnostics.EventLog.CreateEventSource(groupName, eventLogName);

				System.Diagnostics.EventLog eventLog = new System.Diagnostics.EventLog();
				eventLog.Source = groupName;
				// Old entries are overwritten when the log is full. The 1 is the minimum retention
				// in days. An event log that keeps no overflow policy (Mono's) is used as it is.
				try
				{
					eventLog.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 1);
				}
				catch (NotSupportedException)
				{
				}

				return eventLog;
			}
			catch (Exception e)
			{
                Logger.Error(e.ToString());
				return null;
			}
		}
	}
}
