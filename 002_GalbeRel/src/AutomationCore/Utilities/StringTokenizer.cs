/*
 * Splits a string on a set of delimiter characters. A token that starts with a quote character
 * keeps delimiters until the matching quote, and both quote marks are dropped. Tokens are read one
 * at a time with currentChar as the cursor, so HasMoreTokens and GetNextToken must be called in
 * turn, as GetTokens does.
 */
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.Utilities {
	public class StringTokenizer {
		private static char NULL_CHAR = '\0';
		private string str;
		private char[] delimiters;
		private char[] quotes;
		private int strLength;
		private int currentChar;

		public StringTokenizer(string str, char delimiter) : this(str, new char[] { delimiter }) {
		}

		public StringTokenizer(string str, char[] delimiters) : this(str, delimiters, null) {
		}

		public StringTokenizer(string str, char[] delimiters, char[] quotes) {
			this.str = (str != null) ? (string)str.Clone() : null;
			this.delimiters = (delimiters != null) ? (char[])delimiters.Clone() : new char[] { };
			this.quotes = (quotes != null) ? (char[])quotes.Clone() : new char[] { };
			// -1 for a null string makes HasMoreTokens false at once, so GetTokens returns an
			// empty list.
			this.strLength = (str != null) ? str.Length : -1;
			this.currentChar = 0;
		}

		public bool HasMoreTokens() {
			// The cursor may sit one past the last character, which still allows one final empty
			// token after a trailing delimiter.
			return (currentChar <= strLength);
		}

		public string GetNextToken() {
			if (currentChar > strLength) {
				Logging.Logger.Warning("No more tokens");
				return null;
			}
			string token = "";
			// Yields the empty token after a trailing delimiter: "a,b," with ',' gives "a", "b"
			// and "".
			if (currentChar == strLength) {
				currentChar++;
				return token;
			}
			bool emptyAllowed = false;
			char quoteChar = NULL_CHAR;
			while (currentChar < strLength) {
				char c = str[currentChar++];
				bool quoting = (quoteChar != NULL_CHAR);
				// Delimiters inside quotes are kept; for example, 'x,y',z with quote ' gives "x,y"
				// and "z".
				emptyAllowed = !quoting && IsDelimiter(c);
				if (emptyAllowed) {
					break;
				}
				if (c == quoteChar) {
					quoteChar = NULL_CHAR;
					continue;
				}
				bool isQuote = IsQuote(c);
				// A quote opens quoting only at the start of a token; later quote characters are
				// kept as text.
				if (isQuote && token.Length == 0) {
					quoteChar = c;
					continue;
				}
				token += c;
			}
			// When the token ended at the end of the string rather than at a delimiter, the cursor
			// is pushed past strLength so no empty token follows; "a,b" therefore gives only "a"
			// and "b".
			if (!emptyAllowed) {
				currentChar++;
			}
			return token;
		}

		public List<string> GetTokens() {
			List<string> tokens = new List<string>();
			while (HasMoreTokens()) {
				tokens.Add(GetNextToken());
			}
			return tokens;
		}

		private bool IsDelimiter(char c) {
			foreach (char delimiter in delimiters) {
				if (delimiter == c) {
					return true;
				}
			}
			return false;
		}

		private bool IsQuote(char c) {
			foreach (char quote in quotes) {
				if (quote == c) {
					return true;
				}
			}
			return false;
		}
	}
}
