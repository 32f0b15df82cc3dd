/*
 * Static helpers for generic lists: build a list from arguments, compare two lists ignoring order,
 * test for null or empty, and read an index that returns a default value instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.Utilities
{
	public static class Lists
	{
		public static List<T> Create<T>(params T[] values)
		{
			List<T> list = new List<T>();
			// Passing a null array throws, because AddRange rejects null.
			list.AddRange(values);
			return list;
		}

		public static bool Equals<T>(List<T> list1, List<T> list2)
		{
			if (object.ReferenceEquals(list1, list2))
			{
				return true;
			}

			if (list1 == null || list2 == null)
			{
				return false;
			}

			// Equal counts plus each element being contained in the other list does not count
			// duplicates; for example, [a, a, b] and [a, b, b] compare equal.
			if (list1.Count != list2.Count)
			{
				return false;
			}

			foreach (T t in list1)
			{
				// Contains uses the elements' Equals, so reference types without an override are
				// compared by identity.
				if (!list2.Contains(t))
				{
					return false;	
				}
			}

			foreach (T t in list2)
			{
				if (!list1.Contains(t))
				{
					return false;	
				}
			}

			return true;
		}

		public static bool IsEmpty<T>(List<T> list)
		{
			return (list == null || list.Count == 0);
		}

		public static T Get<T>(List<T> list, int index)
		{
			if (list != null && ( index >= 0 && index < list.Count))
			{
				return list[index];
			}

			// A null list or an out-of-range index gives default(T), such as null or 0, which
			// looks the same as a stored default.
			return default(T);
		}
	}
}
