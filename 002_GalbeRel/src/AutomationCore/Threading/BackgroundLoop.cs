using System;
using System.Threading;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Threading
{
    /// <summary>
    /// A simple Background Loop that will contiously execute an action while sleeping a pre-defined interval
    /// in between. Derived classes need to implement the Action method which, if it returns false, will
    /// stop the background thread. 
    /// </summary>
    public abstract class BackgroundLoop : IDisposable
    {
        public BackgroundLoop(int sleepIntervalInSeconds)
        {
            this.sleepIntervalInSeconds = sleepIntervalInSeconds;
            isRunning = false;
            stopThread = false;
        }

        public virtual void Dispose()
        {
            Stop();
        }

        public virtual void Start()
        {
            // A sleep interval of zero or less means the loop never starts; a second Start while a
            // thread is set does nothing.
            if (thread == null && sleepIntervalInSeconds > 0)
            {
                Logger.Verbose("Starting thread '" + Name + "'");
                stopThread = false;
                thread = ThreadFactory.GetInstance().CreateSafeThread(Name, Run);
                thread.Start();
            }
        }

        /// <summary>
        /// Stop the loop
        /// </summary>
        public virtual void Stop()
        {
            // The order matters: the stop flag must be set before the interrupt so that the loop
            // exits, and ignoreWakeUp is cleared so the interrupt is not skipped.
            stopThread = true;
            ignoreWakeUp = false;
            WakeUp();
            // Clearing the field lets Start create a new thread, even though the old one may still
            // be finishing its Action.
            thread = null;
        }

        /// <summary>
        /// Wake the loop up if it has terminated the current Action.
        /// </summary>
        /// <returns><b>True</b> if the loop could be woken up. Returns <b>false</b> if the last action was not
        /// sleeping, e.g because the action was cancelled.</returns>
        public bool WakeUp()
        {
            // While Action runs, wakeups are ignored so that the action is not interrupted
            // mid-work; only the sleep is cut short.
            if (thread != null)
            {
                if (!ignoreWakeUp)
                {
                    thread.Interrupt();
                    return true;
                }
                Logger.Information("Ignoring WakeUp in " + Name);
            }
            return false;
        }

        public void Abort()
        {
            if (thread != null)
            {
                // Run catches the abort and calls ResetAbort, so the loop ends quietly and
                // isRunning becomes false.
                thread.Abort();
                thread = null;
            }
        }

        public string Name
        {
            get { return this.GetType().Name; }
        }

        public bool IsRunning
        {
            get { return isRunning; }
        }

        public int SleepIntervalInSeconds
        {
            get { return sleepIntervalInSeconds; }
        }

        private void Run()
        {
            isRunning = true;
            while (!stopThread) 
            {
                try
                {
                    ignoreWakeUp = true;
                    // A false result ends the loop for good; Start will not restart it until Stop
                    // has cleared the thread.
                    if (!Action())
                    {
                        break;
                    }
                    ignoreWakeUp = false;
                    // The interval is in seconds; for example 5 sleeps 5000 ms.
                    Thread.Sleep(sleepIntervalInSeconds * 1000);
                }
                catch (ThreadInterruptedException)
                {
                }
                catch (ThreadAbortException)
                {
                    Thread.ResetAbort();
                    break;
                }
                catch (Exception ex)
                {
                    // Other exceptions are logged and the loop goes on without sleeping first.
                    Logger.Error(ex.ToString());
                }
            }
            isRunning = false;
        }

        protected abstract bool Action();

        private int sleepIntervalInSeconds;
        private bool isRunning;
        private bool stopThread = false;
        private bool ignoreWakeUp = false;
        private Thread thread;
    }
}
