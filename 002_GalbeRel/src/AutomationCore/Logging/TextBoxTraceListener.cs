/*
 * Appends traced text to a RichTextBox and scrolls to the caret, moving the call onto the
 * control's UI thread when the trace comes from another thread.
 */
using System;
using System.Windows.Forms;

namespace GalbeRel.AutomationCore.Logging
{
	public class TextBoxTraceListener : FilteredTraceListener 
	{
        private RichTextBox textBox;
		public TextBoxTraceListener(RichTextBox textBox)
			: base()
		{
			this.textBox = textBox;
		}

        protected RichTextBox TextBox
        {
            get { return textBox; }
        }

        protected override void doLog(string text)
        {
            if (textBox.InvokeRequired)
            {
                OutputTextDelegate foo = new OutputTextDelegate(doLog);
                // Invoke blocks the tracing thread until the UI thread has run doLog, which then
                // takes the else branch.
                textBox.Invoke(foo, new Object[] { text });
            }
            else
            {
                textBox.AppendText(text);
                textBox.ScrollToCaret();
            }
        }

        private delegate void OutputTextDelegate(string text);
	}
}
