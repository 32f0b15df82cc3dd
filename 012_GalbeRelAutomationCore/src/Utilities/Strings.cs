/*
 * String helpers that tolerate null. Comparisons trim both sides and ignore case.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Utilities {
    public static class Strings {
        public static bool IsEmpty(String s) {
            return ((s == null) || 
                    (s.Trim().Length == 0));
        }

        /// <summary>
        /// An extension method. Both sides are trimmed, so " Abc " equals "abc". String.Compare
        /// treats two nulls as equal and null as below any string, so null does not equal "".
        /// </summary>
        public static bool EqualsIgnoreCase(this String s1, String s2) {
            String ss1 = Trim(s1);
            String ss2 = Trim(s2);
            return ((String.Compare(ss1, ss2, true) == 0));
        }

        /// <summary>
        /// The separator goes only between items: [a,b,c] with ',' gives "a,b,c". A null or empty
        /// list gives "".
        /// </summary>
        public static String Create(List<String> strings, char separator) {
            String str = "";
            int count = ((strings == null) ? 0 : strings.Count);
            for (int i = 0; (i < count); i++) {
                str += strings[i];
                if ((i < count - 1)) {
                    str += separator;
                }
            }
            return str;
        }

        public static String Trim(String s) {
            if (s == null) {
                return null;
            }
            return s.Trim();
        }

        /// <summary>
        /// The list must not be null, since the foreach over it would throw.
        /// </summary>
        public static bool Contains(List<String> strings, String s) {
            foreach (String str in strings) {
                if (EqualsIgnoreCase(str, s)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes only the first match. Returning right after Remove keeps the enumerator from
        /// advancing over a modified list, which would throw.
        /// </summary>
        public static bool Remove(List<String> strings, String s) {
            foreach (String str in strings) {
                if (EqualsIgnoreCase(str, s)) {
                    strings.Remove(str);
                    return true;
                }
            }
            return false;
        }
    }
}
