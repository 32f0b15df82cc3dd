/*
 * Null-tolerant string helpers. Emptiness counts whitespace-only strings as empty. Comparisons
 * trim both sides and ignore case. List lookup and removal use that same comparison.
 */
using System;
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.Utilities {
    public static class Strings {

        public static bool IsEmpty(string s) {
            return s == null || s.Trim().Length == 0;
        }

        public static bool EqualsIgnoreCase(string s1, string s2) {
            string t1 = Trim(s1);
            string t2 = Trim(s2);
            // Uses the current culture; " Abc " equals "abc", and two nulls are equal, but null
            // does not equal "".
            return String.Compare(t1, t2, true) == 0;
        }

        /// <summary>
        /// ["a","b","c"] with ',' gives "a,b,c"; a null or empty list gives "".
        /// </summary>
        public static string Create(List<string> strings, char separator) {
            string s = "";
            int count = strings == null ? 0 : strings.Count;
            for (int i = 0; i < count; i++) {
                s += strings[i];
                if (i < count - 1) {
                    s += separator;
                }
            }
            return s;
        }

        public static string Trim(string s) {
            if (s == null) {
                return null;
            }
            return s.Trim();
        }

        public static bool Contains(List<string> strings, string s) {
            foreach (string t in strings) {
                if (EqualsIgnoreCase(t, s)) {
                    return true;
                }
            }
            return false;
        }

        public static bool Remove(List<string> strings, string s) {
            foreach (string t in strings) {
                if (EqualsIgnoreCase(t, s)) {
                    // Only the first match is removed, and returning at once avoids continuing the
                    // foreach over a modified list, which would throw.
                    strings.Remove(t);
                    return true;
                }
            }
            return false;
        }
    }
}
