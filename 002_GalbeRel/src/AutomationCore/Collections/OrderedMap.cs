using System.Collections.Generic;

namespace GalbeRel.AutomationCore.Collections {
    /// <summary>
    /// Map that keeps entries in insertion order and looks them up by key, by position or by value.
    /// Entries with a null key or null value are rejected by the backing set's validity check.
    /// </summary>
    public class OrderedMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>> {
        private KeyValuePairSet<TKey, TValue> kvpSet;

        #region Constructors

        public OrderedMap() {
            kvpSet = new KeyValuePairSet<TKey, TValue>();
        }

        #endregion

        #region Various

        /// <summary>
        /// The number of elements in the map
        /// </summary>
        public int Count {
            get { return kvpSet.Count; }
        }

        /// <summary>
        /// Get the value at the specified index in the map
        /// </summary>
        /// <param name="index">the index of the value to get</param>
        /// <returns>the value or null if the index is out of range</returns>
        public TValue this[int index] {
            get {
                // The backing set returns null for an index out of range, so the getter returns
                // default(TValue) instead of throwing.
                KeyValuePair<TKey, TValue> kvp = kvpSet[index];
                if (kvp == null) {
                    return default(TValue);
                }
                return kvp.Value;
            }
        }

        /// <summary>
        /// Get the value that corresponds with the specified key
        /// </summary>
        /// <param name="key">the key of the value to get</param>
        /// <returns>the value or null if the key wasn't found</returns>
        public TValue this[TKey key] {
            get {
                KeyValuePair<TKey, TValue> kvp = kvpSet[key];
                if (kvp == null) {
                    return default(TValue);
                }
                return kvp.Value;
            }
        }

        /// <summary>
        /// Is the key present in the map?
        /// </summary>
        /// <param name="key">the key to look for</param>
        /// <returns>true when the key is present, false otherwise</returns>
        public bool ContainsKey(TKey key) {
            return kvpSet.ContainsKey(key);
        }

        /// <summary>
        /// Is the value present in the map?
        /// </summary>
        /// <param name="value">the value to look for</param>
        /// <returns>true when the value is present, false otherwise</returns>
        public bool ContainsValue(TValue value) {
            // Linear scan over all entries comparing with Equals; a null value never matches.
            KeyValuePair<TKey, TValue> kvp = kvpSet.FindEntry(value);
            return kvp != null;
        }

        /// <summary>
        /// Get a list of all the keys in the map
        /// </summary>
        /// <returns>the list of keys</returns>
        public List<TKey> GetKeys() {
            List<TKey> keys = new List<TKey>();
            // The lock covers only the snapshot copy; Add and Remove do not take this lock, so it
            // does not exclude concurrent writers.
            lock (this) {
                foreach (KeyValuePair<TKey, TValue> kvp in kvpSet) {
                    keys.Add(kvp.Key);
                }
            }
            return keys;
        }

        /// <summary>
        /// Get a list of all the values in the map
        /// </summary>
        /// <returns>the list of values</returns>
        public List<TValue> GetValues() {
            List<TValue> values = new List<TValue>();
            lock (this) {
                foreach (KeyValuePair<TKey, TValue> kvp in kvpSet) {
                    values.Add(kvp.Value);
                }
            }
            return values;
        }

        /// <summary>
        /// Add the key-value pair to the map
        /// </summary>
        /// <param name="kvp"></param>
        public void Add(KeyValuePair<TKey, TValue> kvp) {
            kvpSet.Add(kvp);
        }

        /// <summary>
        /// Add the key-value pair to the map
        /// </summary>
        /// <param name="key">the key to add</param>
        /// <param name="value">the value to add</param>
        public void Add(TKey key, TValue value) {
            Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        /// <summary>
        /// Remove the key (and its corresponding value) from the map
        /// </summary>
        /// <param name="key">the key to remove</param>
        /// <returns>true when the key was present when the method was called</returns>
        public bool Remove(TKey key) {
            return kvpSet.Remove(key);
        }

        /// <summary>
        /// Remove a value (and the corresponding key) from the map
        /// </summary>
        /// <param name="value">the value to remove</param>
        /// <returns>true when the value was present when the method was called</returns>
        public bool RemoveValue(TValue value) {
            lock (this) {
                // Only the first entry holding an equal value is removed, even if other keys map
                // to the same value.
                KeyValuePair<TKey, TValue> kvp = kvpSet.FindEntry(value);
                if (kvp != null) {
                    return kvpSet.RemoveValue(kvp);
                }
                return false;
            }
        }

        #endregion

        #region Interfaces realization

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
            return kvpSet.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return kvpSet.GetEnumerator();
        }

        #endregion
    }

    #region Implementation

    /// <summary>
    /// Ordered set of pairs where identity is the key alone, so two pairs with the same key count
    /// as equal whatever their values.
    /// </summary>
    class KeyValuePairSet<TKey, TValue> : AbstractOrderedSet<TKey, KeyValuePair<TKey, TValue>> {
        public KeyValuePairSet() {

        }

        protected override bool IsValid(KeyValuePair<TKey, TValue> kvp) {
            if (!base.IsValid(kvp)) {
                return false;
            }
            // Both key and value must be non-null, because the map's indexers use null to signal
            // "not found".
            if (kvp.Key == null || kvp.Value == null) {
                Logging.Logger.Warning("Illegal key/value pair :" + kvp.Key + " - " + kvp.Value);
                return false;
            }
            return true;
        }

        protected override bool IsEqual(KeyValuePair<TKey, TValue> kvp1, KeyValuePair<TKey, TValue> kvp2) {
            // This is a reference comparison, since KeyValuePair here is a class with no equality
            // overloads.
            if (kvp1 == kvp2) {
                return true;
            }
            if (kvp1 == null || kvp2 == null) {
                return false;
            }
            return EqualKey(kvp1.Key, kvp2.Key);
        }

        protected override bool IsEqual(KeyValuePair<TKey, TValue> kvp, TKey key) {
            TKey k = kvp == null ? default(TKey) : kvp.Key;
            return EqualKey(k, key);
        }

        protected virtual bool IsEqual(TValue value1, TValue value2) {
            return Equals(value1, value2);
        }

        public KeyValuePair<TKey, TValue> FindEntry(TValue value) {
            if (value != null) {
                foreach (KeyValuePair<TKey, TValue> kvp in this) {
                    if (IsEqual(kvp.Value, value)) {
                        return kvp;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Mutable reference-type pair, distinct from the framework's struct of the same name; it can
    /// be null and compared by reference.
    /// </summary>
    public class KeyValuePair<TKey, TValue> {
        private TKey key;
        private TValue value;

        public KeyValuePair() {
            key = default(TKey);
            value = default(TValue);
        }

        public KeyValuePair(TKey key, TValue value) {
            this.key = key;
            this.value = value;
        }

        public TKey Key {
            get { return key; }
            set { key = value; }
        }

        public TValue Value {
            get { return value; }
            set { this.value = value; }
        }
    }
    #endregion
}
