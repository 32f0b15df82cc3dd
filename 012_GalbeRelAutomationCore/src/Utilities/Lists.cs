/*
 * Static List<T> helpers that accept null lists instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalbeRel.AutomationCore.Utilities {
    public static class Lists {

        public static List<T> Create<T>(params T[] values) {
            List<T> list = new List<T>();
            list.AddRange(values);
            return list;
        }

        /// <summary>
        /// Compares lists as sets with equal counts: the same reference or two nulls give true, and
        /// one null gives false. Membership is tested both ways, so order is ignored, but duplicate
        /// counts are not; [a,a,b] and [a,b,b] compare equal.
        /// </summary>
        public static bool Equals<T>(List<T> list1, List<T> list2) {
            if ((list1 == list2)) {
                return true;
            }
            if (((list1 == null) 
                        || (list2 == null))) {
                return false;
            }
            if ((list1.Count != list2.Count)) {
                return false;
            }
            foreach (T element1 in list1) {
                if ((list2.Contains(element1) == false)) {
                    return false;
                }
            }
            foreach (T element2 in list2) {
                if ((list1.Contains(element2) == false)) {
                    return false;
                }
            }
            return true;
        }

        public static bool IsEmpty<T>(List<T> list) {
            return ((list == null) || (list.Count == 0));
        }

        /// <summary>
        /// A null list or an index outside 0..Count-1 returns default(T), such as null or 0,
        /// instead of throwing.
        /// </summary>
        public static T Get<T>(List<T> list, int index) {
            if (((list != null) && (((index >= 0) && (index < list.Count))))) {
                return list[index];
            }
            return default(T);
        }
    }
}
