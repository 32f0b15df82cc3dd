/*
 * Central logging for the library: a shared Logger, obtained through
 * Singleton<Logger>.GetInstance, feeds a TraceSource. Every listener added through
 * AddTraceListener is also put on the global Trace.Listeners, so plain Trace calls reach the same
 * targets. Initialize must run before the event log features work. It tries to create an event log
 * group and falls back to a text file in the temp directory. The static helpers Information,
 * Warning, Error and Verbose all go through Log, which swallows any exception so that a logging
 * failure never reaches the caller. LoggerEntry collects a multi-line message and sends it as one
 * event.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Security.Permissions;
using System.Text;
using System.Security.Principal;
using System.Globalization;
using GalbeRel.AutomationCore;

using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Logging {
	public class Logger : Singleton<Logger>, IDisposable {
		public static readonly string DEFAULT_TRACE_NAME = "AutomationTrace";
		public static readonly string DEFAULT_EVENT_LOG_NAME = "Creo Elements Direct";

		/// <summary>
		/// Event IDs start at 0 and increase by one for each traced event.
		/// </summary>
		private int eventID;
		private SourceLevels sourceLevels;
		private TraceSource traceSource;
		private string eventLogName;
		private string groupName;

		public Logger() {
			// The source's own switch stays at Verbose; filtering is done on each listener through
			// the SourceLevels setter instead.
			sourceLevels = SourceLevels.Verbose;
			traceSource = new TraceSource(DEFAULT_TRACE_NAME, sourceLevels);
		}

		public void Dispose() {
			if (traceSource != null) {
				foreach (TraceListener listener in traceSource.Listeners) {
					listener.Dispose();
				}
				// Clears all global Trace listeners, including any that were not added by this
				// class.
				Trace.Listeners.Clear();
				traceSource.Listeners.Clear();
				this.traceSource = null;
			}
		}

		public SourceLevels SourceLevels {
			get {
				return sourceLevels;
			}
			set {
				// Listeners added after this point are not given the new filter by this setter.
				sourceLevels = value;
				
				// Change every TraceListener's trace level too.
				foreach (TraceListener listener in traceSource.Listeners) {
					listener.Filter = new EventTypeFilter(sourceLevels);
				}
			}
		}


		public bool IsInitialized {
			get {
				// Both names are needed. groupName is only set when the event log group was
				// created, so the file fallback leaves this false and the event log members do
				// nothing.
				return(eventLogName != null && groupName != null);
			}
		}

		public EventLog EventLog {
			get {
				if (!IsInitialized) {
					return null;
				}

				// Always create a new one. Otherwise messing with it can change Automation's own event log if
				// the EventLog instance is returned to a remote client. Then the client might change the 
				// log, and the change ends up in Automation because they share the same EventLog object.
				return new EventLog(eventLogName, groupName);
			}
		}

		private bool EventLogAccessible {
			get {
				// The EventLog.Exists check makes ClearEventLog and DeleteEventLog do nothing,
				// rather than fail, when the log is missing.
				return IsInitialized && System.Diagnostics.EventLog.Exists(eventLogName);
			}
		}

		public bool ClearEventLog() {
			bool clearedEventLog = false;
			if (EventLogAccessible) {
				System.Diagnostics.EventLog eventLog = new System.Diagnostics.EventLog(eventLogName);
				eventLog.Clear();
				clearedEventLog = true;
			}

			return clearedEventLog;
		}
				
		public void DeleteEventLog() {
			if (EventLogAccessible) {
				System.Diagnostics.EventLog.Delete(eventLogName);
			}
		}

		public void Initialize(string groupName) {
			Initialize(DEFAULT_EVENT_LOG_NAME, groupName);
		}

		public void Initialize(string eventLogName, string groupName) {
			this.eventLogName = eventLogName;
			// eventLogName is stored even when this returns null and the file fallback is used.
			System.Diagnostics.EventLog eventLog = EventLog.CreateGroup(eventLogName, groupName);
			TraceListener listener = null;

			if (eventLog != null) {
				this.groupName = groupName;
				listener = new EventLogTraceListener(eventLog);
			}
			else {
				// If we can't write to the Event Log, write to a fresh log file in the temp directory.
				try {
					// Example: the group name "Modeling" gives Modeling.log in the system temp
					// directory, and any existing file of that name is deleted first.
					FileInfo logFile = FileUtilities.FileInfo(FileUtilities.SystemTempDirectory, groupName + ".log");
					if (logFile.Exists) {
						logFile.Delete();
					}

					listener = new TextWriterTraceListener(logFile.FullName);
				}
				catch (Exception e) {
					// On failure the listener stays null, so AddTraceListener adds nothing.
					System.Console.WriteLine(e.Message);
				}

			}

			AddTraceListener(listener);
		}

		public bool AddTraceListener(TraceListener listener) {
			bool addedListener = false;
			if (listener != null) {
				// This is for when application itself traces.
				Trace.Listeners.Add(listener);
				Trace.AutoFlush = true;

				// This is for when a tracing module traces.
				traceSource.Listeners.Add(listener);
				addedListener = true;
			}

			return addedListener;
		}

		public bool RemoveTraceListener(TraceListener listener) {
			bool removedListener = false;
			// Membership is checked only on the source's collection; a listener that is present
			// only in Trace.Listeners is not removed.
			if (traceSource.Listeners.Contains(listener)) {
				// This is for when application itself traces.
				Trace.Listeners.Remove(listener);

				// This is for when a tracing module traces.
				traceSource.Listeners.Remove(listener);
				removedListener = true;
			}

			return removedListener;
		}

		public void TraceEvent(TraceEventType eventType, string message)
		{
			traceSource.TraceEvent(eventType, eventID++, message);
		}

		public void SetTraceLevel(TraceLevel traceLevel)
		{
			switch (traceLevel)
			{
				case TraceLevel.Off:
					SourceLevels = SourceLevels.Off;
					break;
				case TraceLevel.Info:
					SourceLevels = SourceLevels.Information;
					break;
				case TraceLevel.Warning:
					SourceLevels = SourceLevels.Warning;
					break;
				case TraceLevel.Error:
					SourceLevels = SourceLevels.Error;
					break;
				case TraceLevel.Verbose:
					SourceLevels = SourceLevels.Verbose;
					break;

				// Any TraceLevel value outside the five named cases maps to Information.
				default:
					SourceLevels = SourceLevels.Information;
					break;
			}
		}

		public static void Log(TraceEventType eventType, string message) {
			try {
				Singleton<Logger>.GetInstance().TraceEvent(eventType, message);
			}
			catch{
				// Do nothing on logging exceptions.
			}
		}

		public static void Information(string message) {
			Log(TraceEventType.Information, message);
		}

		public static void Warning(string message) {
			Log(TraceEventType.Warning, message);
		}

		public static void Error(string message) {
			Log(TraceEventType.Error, message);
		}

		public static void Verbose(string message) {
			Log(TraceEventType.Verbose, message);
		}

		public static void Error(Exception e) {
			Error(null, e);
		}

		/// <summary>
		/// Example: Error("Save failed", ex) logs "Save failed" and ex.ToString() on separate
		/// lines; with a null or empty message, only the exception text is logged.
		/// </summary>
		public static void Error(string message, Exception e) {
			StringBuilder builder = new StringBuilder();
			if (!Strings.IsEmpty(message)) {
				builder.AppendLine(message);
			}
			builder.AppendLine(e.ToString());

			Error(builder.ToString());
		}

		public static LoggerEntry CreateEntry(string header) {
			// Entries from this helper are always at Information level and go to the shared
			// instance.
			return new LoggerEntry(Singleton<Logger>.GetInstance(), TraceEventType.Information, header);
		}
		public static void LogEnvironment() {
			LoggerEntry entry = CreateEntry("System Environment");
			entry.AppendLine("Operating System : " + Environment.OSVersion.ToString());
			VersionUtilities.LogVersion(entry);
			WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
			entry.AppendLine("Account=" + windowsIdentity.Name);
			entry.AppendLine("Language=" + CultureInfo.CurrentCulture.Name);
			// Nothing is traced until Close, which sends the whole block as a single event.
			entry.Close();
		}
	}
}
