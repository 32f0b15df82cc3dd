/*
 * Decides whether a string passes two lists of case-insensitive regular expressions: it must match
 * some accept pattern, or there must be no accept patterns, and it must match no deny pattern. In
 * XML each pattern appears as its own Accept or Deny element, since XmlElement on a list property
 * writes the items without a wrapper.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace GalbeRel.AutomationCore.Utilities
{
    [Serializable()]
    public class RegExFilter
    {

        public RegExFilter(){}


        [XmlElement("Accept")]
        public PatternList AcceptPatterns
        {
            get
            {
                return this.acceptPatterns;
            }
            set
            {
                this.acceptPatterns = value;
            }
        }


        [XmlElement("Deny")]
        public PatternList DenyPatterns
        {
            get
            {
                return this.denyPatterns;
            }
            set
            {
                this.denyPatterns = value;
            }
        }


        /// <summary>
        /// Deny wins over accept: with accept "\.mcf$" and deny "^tmp", "part.mcf" passes while
        /// "tmp.mcf" and "part.txt" fail; patterns match anywhere unless anchored, and empty or
        /// null input always fails.
        /// </summary>
        public bool Accept(string s)
        {
            if (Strings.IsEmpty(s))
            {
                return false;
            }

            bool accepted = false;
            if (this.acceptPatterns != null && this.acceptPatterns.Count > 0)
            {
                foreach (string pattern in this.acceptPatterns)
                {
                    if (Regex.IsMatch(s, pattern, RegexOptions.IgnoreCase))
                    {
                        accepted = true;
                        break;
                    }
                }
            }
            else
            {
                /* no accept pattern means accepted - check deny pattern later */
                accepted = true;
            }

            if (this.denyPatterns != null && this.denyPatterns.Count > 0)
            {
                foreach (string pattern in this.denyPatterns)
                {
                    if (Regex.IsMatch(s, pattern, RegexOptions.IgnoreCase))
                    {
                        accepted = false;
                        break;
                    }
                }
            }

            return accepted;
        }


        private PatternList acceptPatterns;
        private PatternList denyPatterns;

    }
}
