/*
 * Process-wide logger built on a TraceSource: static helpers such as Information, Warning and
 * Error go through the singleton instance, and any exception while logging is swallowed so callers
 * never see it. Initialize attaches one listener, writing to an event log group when
 * EventLog.CreateGroup returns a log and otherwise to a fresh file named after the group in the
 * system temp directory. Each listener is added both to the global Trace listeners and to the
 * trace source, and a level set through SetTraceLevel becomes a filter on the listeners attached
 * at that time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Text;

using GalbeRel.AutomationCore.Utilities;


namespace GalbeRel.AutomationCore.Logging
{

    //
    //  Thin wrapper around .NET logging API
    //
    public class Logger : Singleton<Logger>, IDisposable
    {

        public static readonly string DEFAULT_TRACE_NAME = "AutomationTrace";
        public static readonly string DEFAULT_EVENT_LOG_NAME = "Creo Elements Direct";

        /// <summary>
        /// Incremented on every TraceEvent call, giving successive ids 0, 1, 2 and so on.
        /// </summary>
        private int eventID;
        private SourceLevels sourceLevels;
        private TraceSource traceSource;
        private string eventLogName;
        private string groupName;

        public Logger()
        {
            // by default log all
            this.sourceLevels = SourceLevels.Verbose;

            // The source itself stays at Verbose; narrowing happens through the listener filters
            // set by SourceLevels.
            this.traceSource = new TraceSource(Logger.DEFAULT_TRACE_NAME, this.sourceLevels);
        }


        public void Dispose()
        {
            if (this.traceSource != null)
            {
                foreach (TraceListener listener in this.traceSource.Listeners)
                {
                    listener.Dispose();
                }
                // Clears every global Trace listener, including ones not added by this logger;
                // with the trace source dropped, later static logging calls fail inside Log and
                // are swallowed.
                Trace.Listeners.Clear();
                this.traceSource.Listeners.Clear();
                this.traceSource = null;
            }
        }


        public SourceLevels SourceLevels
        {
            get
            {
                return (this.sourceLevels);
            }
            set
            {
                // Only listeners attached now get the new filter; one added later through
                // AddTraceListener carries none.
                this.sourceLevels = value;
                foreach (TraceListener listener in this.traceSource.Listeners)
                {
                    listener.Filter = new EventTypeFilter(this.sourceLevels);
                }
            }
        }


        public bool IsInitialized
        {
            get
            {
                // The group name is set only on the event log path of Initialize, so the temp-file
                // fallback leaves this false.
                return ((this.eventLogName != null) && (this.groupName != null));
            } 
        }

        
        public EventLog EventLog
        {
            get
            {
                if (!this.IsInitialized)
                {
                    return null;
                }

                // Each read builds a new EventLog object from the two stored names.
                return new EventLog(this.eventLogName, this.groupName);
            }
        }


        private bool EventLogAccessible
        {
            get
            {
                // Also requires the named log to exist on this machine; ClearEventLog and
                // DeleteEventLog do nothing otherwise.
                return this.IsInitialized && System.Diagnostics.EventLog.Exists(this.eventLogName);
            }
        }


        #region methods

        public bool ClearEventLog()
        {
            bool success = false;
            if (this.EventLogAccessible)
            {
                // Opened by log name alone; true is returned once Clear completes, false when the
                // log is not accessible.
                System.Diagnostics.EventLog eventLog = new System.Diagnostics.EventLog(this.eventLogName);
                eventLog.Clear();
                success = true;
            }
            return success;
        }


        public void DeleteEventLog()
        {
            if (this.EventLogAccessible)
            {
                System.Diagnostics.EventLog.Delete(this.eventLogName);
            }
        }


        public void Initialize(string groupName)
        {
            Initialize(Logger.DEFAULT_EVENT_LOG_NAME, groupName);
        }


        public void Initialize(string eventLogName, string groupName)
        {
            // The log name is kept even if creating the group fails.
            this.eventLogName = eventLogName;

            // A null result sends logging to the temp-file fallback below.
            System.Diagnostics.EventLog eventLog = EventLog.CreateGroup(eventLogName, groupName);
            TraceListener traceListener = null;

            if (eventLog != null)
            {
                /* define groupName as source for event log */

                this.groupName = groupName;
                traceListener = new EventLogTraceListener(eventLog);
            }
            else
            {
                /* fallback - place logging file in temp directory */

                try
                {
                    // An older file of the same name is deleted, so each initialization starts an
                    // empty log; a failure here is only written to the console and leaves no
                    // listener.
                    FileInfo tempFile = FileUtilities.FileInfo(FileUtilities.SystemTempDirectory, groupName + ".log");
                    if (tempFile.Exists)
                    {
                        tempFile.Delete();
                    }
                    traceListener = new TextWriterTraceListener(tempFile.FullName);
                }
                catch (System.Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            
            // A null listener from a failed fallback is ignored by AddTraceListener.
            AddTraceListener(traceListener);
        }


        public bool AddTraceListener(TraceListener listener)
        {
            bool success = false;
            if (listener != null)
            {
                Trace.Listeners.Add(listener);
                // AutoFlush makes Trace flush its listeners after every write.
                Trace.AutoFlush = true;

                this.traceSource.Listeners.Add(listener);
                success = true;
            }
            return success;
        }


        public bool RemoveTraceListener(TraceListener listener)
        {
            bool success = false;
            // Only listeners known to the trace source are removed, and then from both
            // collections.
            if (this.traceSource.Listeners.Contains(listener)) 
            {
                Trace.Listeners.Remove(listener);
                this.traceSource.Listeners.Remove(listener);
                success = true;
            }
            return success;
        }


        public void TraceEvent(TraceEventType eventType, string message)
        {
            // The id advances even when a listener filter drops the event.
            this.traceSource.TraceEvent(eventType, this.eventID++, message);
        }

        
        public void SetTraceLevel(TraceLevel traceLevel)
        {
            // Maps each TraceLevel to the matching SourceLevels; any value outside the five named
            // cases falls back to Information.
            switch (traceLevel)
            {
                case TraceLevel.Error:
                    this.SourceLevels = SourceLevels.Error;
                    break;
                case TraceLevel.Info:
                    this.SourceLevels = SourceLevels.Information;
                    break;
                case TraceLevel.Off:
                    this.SourceLevels = SourceLevels.Off;
                    break;
                case TraceLevel.Verbose:
                    this.SourceLevels = SourceLevels.Verbose;
                    break;
                case TraceLevel.Warning:
                    this.SourceLevels = SourceLevels.Warning;
                    break;
                default:
                    this.SourceLevels = SourceLevels.Information;
                    break;
            } 
        }


        public static void Log(TraceEventType eventType, string message)
        {
            try
            {
                // Exceptions from the singleton or its listeners are caught here, so a logging
                // call never fails its caller.
                Logger.GetInstance().TraceEvent(eventType, message);
            }
            catch (System.Exception)
            { }
        }


        public static void Information(string message)
        {
            Log(TraceEventType.Information, message);
        }


        public static void Warning(string message)
        {
            Log(TraceEventType.Warning, message);
        }


        public static void Error(string message)
        {
            Log(TraceEventType.Error, message);
        }


        public static void Verbose(string message)
        {
            Log(TraceEventType.Verbose, message);
        }


        /// <summary>
        /// Logs the exception text alone, with no message line.
        /// </summary>
        public static void Error(System.Exception e)
        {
            Logger.Error(null, e);
        }


        public static void Error(string message, System.Exception e)
        {
            // For the message "Copy failed" the entry is that line followed by the exception's
            // ToString, each ending in a newline; an empty message leaves only the exception text.
            StringBuilder builder = new StringBuilder();
            if (!Strings.IsEmpty(message))
            {
                builder.AppendLine(message);
            }
            builder.AppendLine(e.ToString());
            
            Logger.Error(builder.ToString());
        }


        public static LoggerEntry CreateEntry(string header)
        {
            return new LoggerEntry(Logger.GetInstance(), TraceEventType.Information, header);
        }


        public static void LogEnvironment()
        {
            // Collects the OS version, version information, the current Windows account name and
            // the current culture into one Information entry, completed by Close.
            LoggerEntry entry = CreateEntry("System Environment");
            entry.AppendLine("Operating System : " + System.Environment.OSVersion.ToString());
            VersionUtilities.LogVersion(entry);

            WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
            entry.AppendLine("Account=" + windowsIdentity.Name);
            
            entry.AppendLine("Language=" + System.Globalization.CultureInfo.CurrentCulture.Name);
            entry.Close();
        }
        #endregion

    }

}
