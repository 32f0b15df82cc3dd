/*
 * Routes trace output to a RichTextBox. Each Write or WriteLine passes through FilterText, then
 * the subclass's doLog, then Flush. TextBoxTraceListener appends on the control's UI thread, and
 * FilteredTextBoxTraceListener strips trace prefixes first.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace GalbeRel.AutomationCore.Logging
{
    public abstract class FilteredTraceListener : TraceListener
    {
        public FilteredTraceListener()
        {
        }

        public override void Write(string text)
        {
            log(text);
        }

        public override void WriteLine(string text)
        {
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

    public class TextBoxTraceListener : FilteredTraceListener
    {
        private RichTextBox textBox;

        public TextBoxTraceListener(RichTextBox textBox)
        {
            this.textBox = textBox;
        }

        protected RichTextBox TextBox
        {
            get { return textBox; }
        }

        protected override void doLog(string text)
        {
            // From another thread it re-enters itself through Invoke, which waits until the UI
            // thread has appended the text.
            if (textBox.InvokeRequired)
            {
                var delegateObj = new OutputTextDelegate(doLog);
                textBox.Invoke(delegateObj, new object[] { text });
                return;
            }

            textBox.AppendText(text);
            textBox.ScrollToCaret();
        }

        private delegate void OutputTextDelegate(string text);
    }

    public class FilteredTextBoxTraceListener : TextBoxTraceListener
    {
        private Regex filter1 = new Regex(Logger.DEFAULT_TRACE_NAME + " ");
        private Regex filter2 = new Regex("Information: ");
        private Regex filter3 = new Regex(@"\d+ :");

        public FilteredTextBoxTraceListener(RichTextBox textBox)
            : base(textBox)
        {
        }

        /// <summary>
        /// Removes the trace name, "Information: " and any digits followed by " :", wherever they
        /// appear. "Information: 0 : Started" becomes " Started", and "port 80 : open" loses its
        /// "80 :" too.
        /// </summary>
        public override string FilterText(string text)
        {
            var filteredText = filter1.Replace(text, "");
            filteredText = filter2.Replace(filteredText, "");
            return filter3.Replace(filteredText, "");
        }
    }
}
