/*
 * Splits a string on delimiter characters. Optional quote characters let a token contain
 * delimiters. Tokens are taken one by one with HasMoreTokens and GetNextToken, or all at once with
 * GetTokens. The only state is the currentChar cursor, compared against strLength.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Utilities {
    public class StringTokenizer {
        /// <summary>
        /// Value of enclosingQuote meaning that no quote is open.
        /// </summary>
        private static char NULL_CHAR = '\0';

        private String str;
        private char[] delimiters;
        private char[] quotes;
        private int strLength;
        private int currentChar;

        public StringTokenizer(String str, char delimiter)
            : this(str, new char[] { delimiter }) {
        }

        public StringTokenizer(String str, char[] delimiters)
            : this(str, delimiters, null) {
        }

        public StringTokenizer(String str, char[] delimiters, char[] quotes) {
            this.str = ((str != null) ? (String)str.Clone() : null);
            this.delimiters = ((delimiters != null) ? (char[])delimiters.Clone() : new char[0]);
            this.quotes = ((quotes != null) ? (char[])quotes.Clone() : new char[0]);
            // A null string sets -1 so HasMoreTokens is false at once; "" has length 0 and still
            // yields one empty token.
            this.strLength = ((str != null) ? str.Length : -1);
            this.currentChar = 0;
        }

        /// <summary>
        /// Uses &lt;= because a string ending in a delimiter has one more, empty, token: "a,b,"
        /// yields "a", "b" and "", while "a,b" yields "a" and "b".
        /// </summary>
        public bool HasMoreTokens() {
            return (this.currentChar <= this.strLength);
        }

        /// <summary>
        /// A quote opens only at the start of a token, and the quote characters are dropped. After
        /// the closing quote, the token goes on until a delimiter. With delimiter ',' and quote
        /// '"', the text "x,y"z,w yields x,yz and then w. A quote character met mid-token is kept
        /// as text.
        /// </summary>
        public String GetNextToken() {
            if ((this.currentChar > this.strLength)) {
                Logger.Warning("No more tokens");
                return null;
            }
            String token = "";
            if ((this.currentChar == this.strLength)) {
                this.currentChar++;
                return token;
            }
            // Recomputed for each character, it stays true only when the loop broke on a
            // delimiter.
            bool foundDelim = false;
            char enclosingQuote = NULL_CHAR;
            while ((this.currentChar < this.strLength)) {
                char c = this.str[this.currentChar];
                this.currentChar++;
                bool insideQuote = !((enclosingQuote == NULL_CHAR));
                foundDelim = (!(insideQuote) && IsDelimiter(c));
                if (foundDelim) {
                    break;
                }
                // close, and continue appending token
                if ((c == enclosingQuote)) {
                    enclosingQuote = NULL_CHAR;
                } else {
                    bool foundQuote = IsQuote(c);
                    // open a quoting string
                    if (((foundQuote) 
                                && ((token.Length == 0)))) {
                        enclosingQuote = c;
                    } else {
                        // accumulate intervening characters
                        token += c;
                    }
                }
            }
            // step past the end of the string when no delimiter ended the token
            if (true != foundDelim) {
                this.currentChar++;
            }
            return token;
        }

        /// <summary>
        /// Continues from the current cursor, so tokens already taken by GetNextToken are not
        /// repeated.
        /// </summary>
        public List<String> GetTokens() {
            List<String> list = new List<String>();
            while (HasMoreTokens()) {
                list.Add(GetNextToken());
            }
            return list;
        }

        private bool IsDelimiter(char c) {
            foreach (char delim in this.delimiters) {
                if ((delim == c)) {
                    return true;
                }
            }
            return false;
        }

        private bool IsQuote(char c) {
            foreach (char quote in this.quotes) {
                if ((quote == c)) {
                    return true;
                }
            }
            return false;
        }
    }
}
