/*
 * Creates named background threads whose bodies are wrapped so that an exception is logged instead
 * of escaping the thread. Each overload wraps the delegate in a runner object and returns an
 * unstarted Thread, so the caller starts it and, for the parameterized form, passes the argument.
 * Background threads do not keep the process alive once the foreground threads finish.
 */
using System.Threading;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Threading
{
    public class ThreadFactory : Singleton<ThreadFactory>
    {
        public Thread CreateSafeThread(string name, ThreadStart threadStart)
        {
            SafeThreadRunner runner = new SafeThreadRunner(threadStart);
            return new Thread(runner.Run) { Name = name, IsBackground = true };
        }

        public Thread CreateSafeThread(string name, ParameterizedThreadStart parameterizedThreadStart )
        {
            SafeParametrizedThreadRunner runner = new SafeParametrizedThreadRunner(parameterizedThreadStart);
            return new Thread(runner.Run) { Name = name, IsBackground = true };
        }
    }

    internal class SafeThreadRunner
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
                threadStart();
            }
            catch (ThreadInterruptedException)
            {
                // Ignore intentional interrupts
            }
            catch (System.Exception ex)
            {
                // Every other exception is logged, and the thread then ends normally.
                Logger.Error( ex );
            }
        }
    }

    internal class SafeParametrizedThreadRunner
    {
        private ParameterizedThreadStart parameterizedThreadStart;

        internal SafeParametrizedThreadRunner(ParameterizedThreadStart parameterizedThreadStart)
        {
            this.parameterizedThreadStart = parameterizedThreadStart;
        }

        public void Run( object obj )
        {
            try
            {
                // The argument given to Thread.Start arrives here unchanged, for example the
                // IChannelReader passed to AbstractServer.Start.
                parameterizedThreadStart( obj );
            }
            catch (ThreadInterruptedException)
            {
                // Ignore intentional interrupts
            }
            catch (System.Exception ex)
            {
                Logger.Error( ex );
            }
        }
    }
}
