/*
 * Runs Action repeatedly on a thread from ThreadFactory, sleeping sleepIntervalInSeconds between
 * runs, until Action returns false or Stop is called. WakeUp interrupts the sleep so the next
 * Action runs early, but it is refused while Action is running. Start does nothing if a thread
 * already exists or the interval is 0 or less.
 */
using GalbeRel.AutomationCore.Logging;
using System;
using System.Threading;

namespace GalbeRel.AutomationCore.Threading
{
    public abstract class BackgroundLoop : IDisposable
    {
        private int sleepIntervalInSeconds;
        private bool isRunning;

        private bool stopThread;

        /// <summary>
        /// True while Action runs, so WakeUp does not send an interrupt that would be delivered to
        /// whatever Action blocks on.
        /// </summary>
        private bool ignoreWakeUp;

        private Thread thread;

        public BackgroundLoop(int sleepIntervalInSeconds)
        {
            this.sleepIntervalInSeconds = sleepIntervalInSeconds;
            this.isRunning = false;
            this.stopThread = false;
        }

        public virtual void Dispose()
        {
            Stop();
        }

        public virtual void Start()
        {
            if (this.thread == null && sleepIntervalInSeconds > 0)
            {
                Logger.Verbose("Starting thread '" + Name + "'");
                this.stopThread = false;
                this.thread = Singleton<ThreadFactory>.GetInstance().CreateSafeThread(Name, new ThreadStart(Run));
                this.thread.Start();
            }
        }

        public virtual void Stop()
        {
            // Clears ignoreWakeUp so the interrupt is sent even mid-Action; the loop then sees
            // stopThread and exits. Stop does not wait for the thread, and clearing the field lets
            // Start create a new one.
            this.stopThread = true;
            this.ignoreWakeUp = false;
            WakeUp();
            this.thread = null;
        }

        public bool WakeUp()
        {
            if (thread != null)
            {
                if (!ignoreWakeUp)
                {
                    thread.Interrupt();
                    return true;
                }
                else
                {
                    Logger.Information("Ignoring WakeUp in " + Name);
                }
            }
            return false;
        }

        public void Abort()
        {
            if (thread != null)
            {
                // Abort is not supported on .NET Core and later, where this call throws.
                thread.Abort();
                thread = null;
            }
        }

        public String Name
        {
            get
            {
                return GetType().Name;
            }
        }

        public bool IsRunning
        {
            get { return this.isRunning; }
        }

        public int SleepIntervalInSeconds
        {
            get { return this.sleepIntervalInSeconds; }
        }

        private void Run()
        {
            this.isRunning = true;
            while (!this.stopThread)
            {
                try
                {
                    this.ignoreWakeUp = true;
                    if (!Action())
                    {
                        break;
                    }
                    this.ignoreWakeUp = false;
                    // An interval of 60 sleeps 60,000 ms. An interrupt ends the sleep early, and
                    // the loop re-checks stopThread and runs Action again at once.
                    Thread.Sleep(sleepIntervalInSeconds * 1000);
                }
                catch (ThreadInterruptedException)
                {
                }
                catch (ThreadAbortException)
                {
                    // ResetAbort cancels the automatic rethrow, so Run leaves the loop normally
                    // and resets isRunning.
                    Thread.ResetAbort();
                    break;
                }
                catch (Exception e)
                {
                    // An exception thrown by Action also skips the sleep, so Action is called
                    // again immediately.
                    Logger.Error(e.ToString());
                }
            }

            this.isRunning = false;
        }

        protected abstract bool Action();
    }
}
