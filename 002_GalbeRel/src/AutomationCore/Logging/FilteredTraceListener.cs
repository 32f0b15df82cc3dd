/*
 * A base trace listener that sends Write and WriteLine through an overridable FilterText hook and
 * then an abstract doLog sink, flushing after each write.
 */
using System.Diagnostics;

namespace GalbeRel.AutomationCore.Logging
{
    public abstract class FilteredTraceListener : TraceListener
    {
        public FilteredTraceListener()
            : base()
        {
        }

        public override void Write(string text)
        {
            log(text);
        }

        public override void WriteLine(string text)
        {
            // The newline is added here, so doLog receives finished text and needs no line
            // handling of its own.
            log(text + "\n");
        }

        public virtual string FilterText(string text)
        {
            return text;
        }

        public void log(string text)
        {
            string filteredText = FilterText(text);
            doLog(filteredText);
            Flush();
        }

        protected abstract void doLog(string text);
    }
}
