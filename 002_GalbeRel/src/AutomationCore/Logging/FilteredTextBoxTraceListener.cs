/*
 * A RichTextBox trace listener that strips trace-source boilerplate from each line before it is
 * shown.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace GalbeRel.AutomationCore.Logging
{
    public class FilteredTextBoxTraceListener : TextBoxTraceListener
    {
        public FilteredTextBoxTraceListener(RichTextBox textBox)
            : base(textBox)
        {
        }

        /// <summary>
        /// Removes every occurrence of the default trace name plus a space, then "Information: ",
        /// then any digits followed by " :", such as an event id "0 :".
        /// </summary>
        public override string FilterText(string text)
        {
            string ret = filter1.Replace(text, "");
            ret = filter2.Replace(ret, "");
            return filter3.Replace(ret, "");
        }

        private Regex filter1 = new Regex(Logger.DEFAULT_TRACE_NAME + " ");
        private Regex filter2 = new Regex("Information: ");
        private Regex filter3 = new Regex("\\d+ :");
    }
}
