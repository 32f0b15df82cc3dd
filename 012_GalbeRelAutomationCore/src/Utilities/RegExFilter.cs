/*
 * A serializable string filter built from two regex lists that map to repeated XML elements named
 * Accept and Deny. Accept passes a string that matches any accept pattern, or any string when that
 * list is missing or empty. A match with any deny pattern then rejects it. Matching ignores case.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace GalbeRel.AutomationCore.Utilities {
    [Serializable()]
    public class RegExFilter {
        private PatternList acceptPatterns;
        private PatternList denyPatterns;

        public RegExFilter() {
        }

        [XmlElement("Accept")]
        public PatternList AcceptPatterns {
            get {
                return acceptPatterns;
            }
            set {
                acceptPatterns = value;
            }
        }

        [XmlElement("Deny")]
        public PatternList DenyPatterns {
            get {
                return denyPatterns;
            }
            set {
                denyPatterns = value;
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only strings are always rejected, and deny wins over accept.
        /// IsMatch searches anywhere unless a pattern is anchored. With accept ["\.txt$"] and deny
        /// ["^tmp"], "a.txt" passes while "tmp.txt" and "a.log" do not.
        /// </summary>
        public bool Accept(String s) {
            if (Strings.IsEmpty(s)) {
                return false;
            }
            bool accept = false;
            if (((this.acceptPatterns != null) 
                        && (0 < this.acceptPatterns.Count))) {
                foreach (String pattern in this.acceptPatterns) {
                    if (Regex.IsMatch(s, pattern, RegexOptions.IgnoreCase)) {
                        accept = true;
                        break;
                    }
                }
            } else {
                accept = true;
            }
            if (((this.denyPatterns != null) 
                        && (0 < this.denyPatterns.Count))) {
                foreach (String pattern in this.denyPatterns) {
                    if (Regex.IsMatch(s, pattern, RegexOptions.IgnoreCase)) {
                        accept = false;
                        break;
                    }
                }
            }
            return accept;
        }
    }
}
