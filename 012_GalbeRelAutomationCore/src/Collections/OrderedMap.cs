using System;
using System.Collections;
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.Collections
{
    /// <summary>
    /// A map that keeps insertion order. Adding an existing key is ignored instead of replacing the
    /// value, and null keys or null values are rejected.
    /// </summary>
    public class OrderedMap<TKey,TValue> : IEnumerable<KeyValuePair<TKey,TValue>>
    {
        /// <summary>
        /// Data structure for holding elements.
        /// </summary>
        private KeyValuePairSet<TKey, TValue> kvpSet;

        /// <summary>
        /// Constructor.
        /// </summary>
        public OrderedMap()
        {
            kvpSet = new KeyValuePairSet<TKey, TValue>();
        }

        public int Count
        {
            get
            {
                return kvpSet.Count;
            }
        }

        public TValue this[int index]
        {
            get
            {
             // This KeyValuePair is the class defined below, so an out-of-range index yields null
             // here.
             KeyValuePair<TKey,TValue> kvp = kvpSet[index];
             if (kvp == null)
             {
                 return default(TValue);
             }
             return kvp.Value;
            }
        }

        public TValue this[TKey key]
        {
            get
            {
             KeyValuePair<TKey, TValue> kvp = kvpSet[key];
             if (kvp == null)
             {
                 return default(TValue);
             }
             return kvp.Value;
            }
        }

        /// <summary>
        /// Checks whether an element with the supplied key exists.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Indicates, whether an element with the provided key exists.</returns>
        public bool ContainsKey(TKey key)
        {
            return kvpSet.ContainsKey(key);
        }

        /// <summary>
        /// Checks whether an element with the supplied value exists.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Indicates, whether an element with the provided value exists.</returns>
        public bool ContainsValue(TValue value)
        {
            // Finds by value with a linear scan and Object.Equals, returning the first matching
            // pair.
            KeyValuePair<TKey, TValue> kvp = kvpSet.FindEntry(value);
            return (kvp != null);
        }

        /// <summary>
        /// Returns a list of all keys. The order is arbitrary.
        /// </summary>
        /// <returns>The map keys.</returns>
        public List<TKey> GetKeys()
        {
            List<TKey> list = new List<TKey>();
            // The lock is on the map, not on kvpSet, so it does not exclude changes made through
            // kvpSet's own lock.
            lock (this)
            {
                foreach (KeyValuePair<TKey, TValue> kp in kvpSet)
                {
                    list.Add(kp.Key);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns a list of all values. The order is arbitrary.
        /// </summary>
        /// <returns>The map values.</returns>
        public List<TValue> GetValues()
        {
            List<TValue> list = new List<TValue>();
            lock (this)
            {
                foreach (KeyValuePair<TKey, TValue> kp in kvpSet)
                {
                    list.Add(kp.Value);
                }
            }
            return list;
        }

        /// <summary>
        /// Adds the specified key/value pair.
        /// </summary>
        /// <param name="kvp">The key/value pair.</param>
        public void Add(KeyValuePair<TKey, TValue> kvp)
        {
            // A pair whose key already exists is dropped; the old value stays.
            kvpSet.Add(kvp);
        }

        /// <summary>
        /// Adds an element with the specified key and value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(TKey key, TValue value)
        {
            Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        /// <summary>
        /// Removes the key/value pair with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Indicates, whether a pair was removed.</returns>
        public bool Remove(TKey key)
        {
            return kvpSet.Remove(key);
        }

        /// <summary>
        /// Removes the key/value pair with the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Indicates, whether a pair was removed.</returns>
        public bool RemoveValue(TValue value)
        {
            lock (this)
            {
                KeyValuePair<TKey,TValue> kvp = kvpSet.FindEntry(value);
                if (kvp != null)
                {
                    // Removes the exact pair found by value. When several keys share the value,
                    // only the first pair in order is removed.
                    return kvpSet.RemoveValue(kvp);
                }
                return false;
            }
        }

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return kvpSet.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return kvpSet.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Stores the pairs of an OrderedMap. Pairs are equal when their keys are equal, and their
    /// values are not compared.
    /// </summary>
    internal class KeyValuePairSet<TKey,TValue> : AbstractOrderedSet<TKey,KeyValuePair<TKey,TValue>>
    {

        protected override bool IsValid(KeyValuePair<TKey, TValue> kvp)
        {
            if (!base.IsValid(kvp))
            {
                return false;
            }
            // Null keys and null values are both rejected, so a stored pair always has both set.
            if (kvp.Key == null || kvp.Value == null)
            {
                Logging.Logger.Warning("Illegal key/value pair :" + kvp.Key + " - " + kvp.Value);
                return false;
            }
            return true;
        }

        protected override bool IsEqual(KeyValuePair<TKey, TValue> kvp1, KeyValuePair<TKey, TValue> kvp2)
        {
            // Catches the same instance, and also two nulls, before the null checks.
            if (Object.ReferenceEquals(kvp1, kvp2))
            {
                return true;
            }
            if (kvp1 == null || kvp2 == null)
            {
                return false;
            }
            return EqualKey(kvp1.Key, kvp2.Key);
        }

        protected override bool IsEqual(KeyValuePair<TKey, TValue> kvp, TKey key)
        {
            TKey key2 = (kvp == null) ? default(TKey) : kvp.Key;
            return EqualKey(key2, key);
        }

        /// <summary>
        /// This overload is for comparing values only. It is used by FindEntry and is separate from
        /// the key-based IsEqual overloads.
        /// </summary>
        protected virtual bool IsEqual(TValue value1, TValue value2)
        {
            return Object.Equals(value1, value2);
        }

        public KeyValuePair<TKey, TValue> FindEntry(TValue value)
        {
            if (value != null)
            {
                foreach (KeyValuePair<TKey, TValue> kvp in this)
                {
                    if (IsEqual(kvp.Value, value))
                    {
                        return kvp;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A mutable reference type, unlike System.Collections.Generic.KeyValuePair. Changing Key after
    /// the pair is added bypasses the set's duplicate check.
    /// </summary>
    public class KeyValuePair<TKey,TValue>
    {
        /// <summary>
        /// The key.
        /// </summary>
        private TKey key;

        /// <summary>
        /// The value.
        /// </summary>
        private TValue value;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public KeyValuePair()
        {
            key = default(TKey);
            value = default(TValue);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public KeyValuePair(TKey key, TValue value)
        {
            this.key = key;
            this.value = value;
        }

        #region Properties

        public TKey Key
        {
            get { return key; }
            set { key = value; }
        }

        public TValue Value
        {
            get { return value; }
            set { this.value = value; }
        }

        #endregion
    }
}
