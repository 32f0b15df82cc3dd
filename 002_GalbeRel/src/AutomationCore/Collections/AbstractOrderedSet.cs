using System;
using System.Collections;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Collections
{
    /// <summary>
    /// generic ordered collection; there's no relationship between key and value; more like a index map
    /// </summary>
    public abstract class AbstractOrderedSet<TKey, TValue> : System.Collections.Generic.IEnumerable<TValue>
    {

        public AbstractOrderedSet()
        {
            this.entries = new List<TValue>();
        }


        public AbstractOrderedSet(List<TValue> other)
            : this()
        {
            this.Add(other);
        }


        public AbstractOrderedSet(AbstractOrderedSet<TKey, TValue> other)
            : this()
        {
            this.Add(other);
        }


        /// <summary>
        /// Not used by this class; only IsEqual decides equality here.
        /// </summary>
        protected virtual bool EqualKey(TKey key1, TKey key2)
        {
            return object.Equals(key1, key2);
        }
        #region public properties

        /// <summary>
        /// Read without the lock.
        /// </summary>
        public int Count
        {
            get
            {
                return this.entries.Count;
            }
        }
            

        /// <summary>
        /// retrieve a value by index; returns null, if index not in range
        /// </summary>
        public TValue this[int index]
        {
            get
            {
                lock (this)
                {
                    if (index >= 0 && index < this.entries.Count)
                    {
                        return this.entries[index];
                    }
                    // Out of range gives default(TValue), null for reference types, instead of
                    // throwing.
                    return default(TValue);
                }
            }
        }


        /// <summary>
        /// retrieve a value by key; returns null, if key is null or not found
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                lock (this)
                {
                    foreach (TValue t in this.entries)
                    {
                        if (IsEqual(t, key))
                        {
                            return t;
                        }
                    }
                }
                return default(TValue);
            }
        }
        #endregion 


        /// <summary>
        /// determines, if this set contains a value matching the given key
        /// </summary>
        public bool ContainsKey(TKey key)
        {
            TValue t = this[key];
            // A null check, so with value types this is always true.
            return (t != null);
        }


        protected virtual bool IsValid(TValue value)
        {
            if (value == null)
            {
                Logger.Warning("Entry is null");
                return false;
            }

            return true;
        }


        #region public methods

        /// <summary>
        /// insert a value; if an equal value is already contained, nothing is inserted
        /// </summary>
        public void Add(TValue value)
        {
            // Null values are rejected with a warning.
            if (!IsValid(value))
            {
                return;
            }

            lock (this)
            {
                // Duplicates are decided by IsEqual(value, value) with a linear scan, so each Add
                // costs O(n).
                TValue existing = this.Find(value);
                if (existing == null)
                {
                    this.entries.Add(value);
                }
            }
        }


        public void Add(List<TValue> other)
        {
            if (other != null)
            {
                foreach (TValue value in other)
                {
                    this.Add(value);
                }
            }
        }


        public void Add(AbstractOrderedSet<TKey, TValue> other)
        {
            if (other != null)
            {
                foreach (TValue value in other.entries)
                {
                    this.Add(value);
                }
            }
        }


        /// <summary>
        /// removes entry specified by key
        /// </summary>
        public bool Remove(TKey key)
        {
            lock (this)
            {
                // The C# lock is reentrant, so calling the indexer inside it is allowed.
                TValue t = this[key];
                if (t == null)
                {
                    return false;
                }
                return this.entries.Remove(t);
            }
        }
            

        /// <summary>
        /// removes entry specified by value
        /// </summary>
        public bool RemoveValue(TValue t)
        {
            lock (this)
            {
                TValue existing = this.Find(t);
                if (existing != null)
                {
                    return (this.entries.Remove(existing));
                }
                return false;
            }
        }


        /// <summary>
        /// Not locked, unlike Add and Remove.
        /// </summary>
        public void Sort(Comparison<TValue> comparison)
        {
            this.entries.Sort(comparison);
        }

        #endregion

        #region private methods

        private TValue Find(TValue value)
        {
            lock (this)
            {
                foreach (TValue t in this.entries)
                {
                    if (IsEqual(t, value))
                    {
                        return t;
                    }
                }
            }
            return default(TValue);
        }


        #endregion 

        /// <summary>
        /// returns, if first and second are referencing the same value
        /// </summary>
        protected abstract bool IsEqual(TValue value1, TValue value2);


        /// <summary>
        /// returns, if the key is matching the content of the value
        /// </summary>
        protected abstract bool IsEqual(TValue value, TKey key);


        /// <summary>
        /// Hands out the live list enumerator without the lock; a change during enumeration throws.
        /// </summary>
        public System.Collections.Generic.IEnumerator<TValue> GetEnumerator()
        {
            return this.entries.GetEnumerator();
        }


        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.entries.GetEnumerator();
        }

        #endregion

        private List<TValue> entries;

    }
}
