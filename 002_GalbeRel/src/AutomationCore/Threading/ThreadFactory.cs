/*
 * Creates named background threads whose entry delegate runs inside a wrapper that catches
 * exceptions, so a failing thread body is logged instead of escaping the thread. A
 * ThreadInterruptedException is swallowed without logging, which lets an interrupted thread end
 * quietly. The threads are returned unstarted, and the caller must call Start.
 */
using System;
using System.Threading;

namespace GalbeRel.AutomationCore.Threading
{
    public class ThreadFactory : Singleton<ThreadFactory>
	{
        public Thread CreateSafeThread(string name, ThreadStart threadStart)
        {
            SafeThreadRunner runner = new SafeThreadRunner(threadStart);
            // IsBackground means these threads do not keep the process alive once all foreground
            // threads have finished.
            return new Thread(runner.Run) {Name = name, IsBackground = true};
        }

        public Thread CreateSafeThread(string name, ParameterizedThreadStart parameterizedThreadStart)
        {
            SafeParametrizedThreadRunner runner = new SafeParametrizedThreadRunner(parameterizedThreadStart);
            return new Thread(runner.Run) { Name = name, IsBackground = true };
        }
    }

    class SafeThreadRunner
    {
        private ThreadStart threadStart;

        internal SafeThreadRunner(ThreadStart threadStart)
        {
            this.threadStart = threadStart;
        }

        public void Run()
        {
            try
            {
                threadStart.Invoke();
            }
            catch (ThreadInterruptedException)
            {
            }
            catch (Exception exception)
            {
                Logging.Logger.Error(exception);
            }
        }
    }

    class SafeParametrizedThreadRunner
    {
        private ParameterizedThreadStart parameterizedThreadStart;

        internal SafeParametrizedThreadRunner(ParameterizedThreadStart parameterizedThreadStart)
        {
            this.parameterizedThreadStart = parameterizedThreadStart;
        }

        public void Run(object obj)
        {
            try
            {
                // The argument passed to Thread.Start(object) reaches the delegate unchanged.
                parameterizedThreadStart.Invoke(obj);
            }
            catch (ThreadInterruptedException)
            {
            }
            catch (Exception exception)
            {
                Logging.Logger.Error(exception);
            }
        }
    }
}
