using GalbeRel.AutomationCore.Logging;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.Collections
{
    /// <summary>
    /// Keeps elements in insertion order and never holds two elements that IsEqual matches. Lookups
    /// by key or by value scan the list, so they cost time linear in Count.
    /// </summary>
    public abstract class AbstractOrderedSet<TKey, TValue> : IEnumerable<TValue>, IEnumerable
    {
        /// <summary>
        /// The elements in sequential order.
        /// </summary>
        private List<TValue> entries;

        /// <summary>
        /// Checks, whether the first supplied element is equal to the second element.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        protected abstract bool IsEqual(TValue value1, TValue value2);

        /// <summary>
        /// Checks, whether the supplied element is equal to the supplied key.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected abstract bool IsEqual(TValue value, TKey key);

        /// <summary>
        /// Constructor.
        /// </summary>
        public AbstractOrderedSet()
        {
            entries = new List<TValue>();
        }

        /// <summary>
        /// Constructor with initial set.
        /// </summary>
        /// <param name="other">The initial set; should not be null.</param>
        public AbstractOrderedSet(List<TValue> other)
            : this()
        {
            // Goes through Add, so null or invalid entries and duplicates in the list are dropped.
            // A null list adds nothing.
            Add(other);
        }

        /// <summary>
        /// Constructor with initial set.
        /// </summary>
        /// <param name="other">The initial set; should not be null.</param>
        public AbstractOrderedSet(AbstractOrderedSet<TKey, TValue> other)
            : this()
        {
            // Copies the other set's elements into a new list. The elements themselves are shared,
            // not cloned.
            Add(other);
        }

        /// <summary>
        /// Checks, whether both keys are equal. This method can be overridden by sub classes
        /// to match keys in any specific way.
        /// </summary>
        /// <param name="key1">The first key.</param>
        /// <param name="key2">The second key.</param>
        /// <returns>Indicates whether both keys are equal</returns>
        protected virtual bool EqualKey(TKey key1, TKey key2)
        {
            // Subclasses override this to widen key matching; OrderedSet<TKeyedObject> matches
            // string keys case-insensitively.
            return Object.Equals(key1, key2);
        }

        /// <summary>
        /// The number of elements in this set.
        /// </summary>
        public int Count
        {
            get
            {
                // Read without the lock, so the count can be stale while another thread adds or
                // removes.
                return entries.Count;
            }
        }

        /// <summary>
        /// An index out of range returns default(TValue) rather than throwing.
        /// </summary>
        public TValue this[int index]
        {
            get
            {
                lock (this)
                {
                    if (index >= 0 && index < entries.Count)
                    {
                        return entries[index];
                    }
                    return default(TValue);
                }
            }
        }

        /// <summary>
        /// Returns the first element whose key matches, or default(TValue) when none does.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                lock (this)
                {
                    foreach (TValue value in entries)
                    {
                        if (IsEqual(value, key))
                        {
                            return value;
                        }
                    }
                    return default(TValue);
                }
            }
        }

        /// <summary>
        /// Checks whether an element with the supplied key exists.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Indicates, whether an element with the provided key exists.</returns>
        public bool ContainsKey(TKey key)
        {
            TValue value = this[key];
            // Relies on stored elements never being null, because IsValid rejects them. A
            // value-type TValue is never null, so this would always report true.
            return !Object.Equals(value, null);
        }

        /// <summary>
        /// A value is valid, if it's not null.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected virtual bool IsValid(TValue value)
        {
            if (value == null)
            {
                Logger.Warning("Entry is null");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a single element.
        /// </summary>
        /// <param name="value">The element.</param>
        public void Add(TValue value)
        {
            if (!IsValid(value))
            {
                return;
            }
            lock (this)
            {
                TValue oldValue = Find(value);
                // Adds only when no equal element exists. A duplicate is silently ignored and the
                // element already stored is kept.
                if (oldValue == null)
                {
                    entries.Add(value);
                }
            }
        }

        /// <summary>
        /// Adds multiple elements.
        /// </summary>
        /// <param name="other">The list of elements.</param>
        public void Add(List<TValue> other)
        {
            if (other != null)
            {
                foreach (TValue value in other)
                {
                    Add(value);
                }
            }
        }

        /// <summary>
        /// Adds multiple elements.
        /// </summary>
        /// <param name="other">The set of elements.</param>
        public void Add(AbstractOrderedSet<TKey, TValue> other)
        {
            // Adding a set to itself enumerates the same list it would add to. Every element is
            // already present, though, so nothing is added and the list is not changed.
            if (other != null)
            {
                // We need to access other.entries directly to avoid
                // the construction of a new sorted list with defined
                // entries.
                foreach (TValue value in other.entries)
                {
                    Add(value);
                }
            }
        }

        /// <summary>
        /// Removes the element with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Indicates, whether an element was removed.</returns>
        public bool Remove(TKey key)
        {
            lock (this)
            {
                // The indexer takes the same lock again, which the Monitor allows because it is
                // reentrant.
                TValue value = this[key];
                if (value == null)
                {
                    return false;
                }
                // Removes by the element's own equality, which finds the stored instance itself.
                return entries.Remove(value);
            }
        }

        /// <summary>
        /// Removes the specified element.
        /// </summary>
        /// <param name="t">The element.</param>
        /// <returns>Indicates, whether an element was removed.</returns>
        public bool RemoveValue(TValue t)
        {
            lock (this)
            {
                TValue value = Find(t);
                if (value != null)
                {
                    return entries.Remove(value);
                }
                return false;
            }
        }

        /// <summary>
        /// Runs without the lock, so it must not overlap Add or Remove on another thread.
        /// </summary>
        public void Sort(Comparison<TValue> comparison)
        {
            entries.Sort(comparison);
        }

        #region Private methods

        /// <summary>
        /// Finds the element that is equal to the specified value.
        /// </summary>
        /// <param name="value">The Value.</param>
        /// <returns>The element if found; otherwise null.</returns>
        private TValue Find(TValue value)
        {
            // Callers already hold the lock; this nested lock is reentrant.
            lock (this)
            {
                foreach (TValue val in entries)
                {
                    if (IsEqual(val, value))
                    {
                        return val;
                    }
                }
                return default(TValue);
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        #endregion

        #region IEnumerable<TValue> Members

        /// <summary>
        /// Enumerates the live list without a lock. Changing the set during the enumeration makes
        /// List throw InvalidOperationException.
        /// </summary>
        public IEnumerator<TValue> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        #endregion
    }
}
