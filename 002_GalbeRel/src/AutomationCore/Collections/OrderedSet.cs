using System;
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.Collections {
  /// <summary>
  /// An ordered set where every key occurs only once with an associated ordered value
  /// </summary>
  public class OrderedSet<TKey, TKeyedObject> : AbstractOrderedSet<TKey, TKeyedObject>
    where TKey            : IComparable<TKey>
    where TKeyedObject    : IKeyedObject<TKey> { 
        //
        // Constructor
        //
        
        /// <summary>
        /// Constructor
        /// </summary>
        public OrderedSet() {
        }
        /// <summary>
        /// Copies the entries of a plain list; validation and duplicate handling are left to the
        /// base class.
        /// </summary>
        public OrderedSet(List<TKeyedObject> other)
          : base(other) {            
        }
        public OrderedSet(OrderedSet<TKey, TKeyedObject> other)
          : base(other) {
        }

        //
        // AbstractOrderedSet members
        //
        protected override bool IsValid(TKeyedObject value) {
            if (!base.IsValid(value))
                return false;
            // The key is boxed to object so the null test also compiles for value-type keys, which
            // are never null.
            if ((object)(value.Key) == null)
                return false;
            return true;
        }
        protected override bool IsEqual(TKeyedObject value, TKey key) {
            // A null element compares with the default key, so it can still match a null key.
            TKey key1 = (value != null) ? value.Key : default(TKey);
            return EqualKey(key1, key);
        }
        protected override bool IsEqual(TKeyedObject value1, TKeyedObject value2) {
            TKey key1 = (value1 != null) ? value1.Key : default(TKey);
            TKey key2 = (value2 != null) ? value2.Key : default(TKey);
            return EqualKey(key1, key2);
        }

        //
        // Public methods and properties
        //        
        public List<TKey> GetKeys() {
            List<TKey> result = new List<TKey>();
            // Locks on the set itself while enumerating, so writers that lock the same object
            // cannot change it mid-copy.
            lock (this) {
                foreach (TKeyedObject value in this)
                    result.Add(value.Key);
            }
            return result;
        }

        /// <summary>
        /// Sorts this ordered set by proper use of IComparable
        /// </summary>
        public void Sort() {
            // Null keys sort first: when both keys are null the comparison returns -1 either way.
            Sort(delegate(TKeyedObject x, TKeyedObject y) {
                TKey key1 = x.Key;
                TKey key2 = y.Key;
                if ((object)(key1) == null)
                    return -1;
                if ((object)(key2) == null)
                    return 1;
                return key1.CompareTo(key2);
            });
        }
    }
    
    /// <summary>
    /// An ordered set where every keyed object has a string key 
    /// and is compared ignoring case
    /// </summary>
    public class OrderedSet<TKeyedObject> : OrderedSet<string, TKeyedObject>
       where TKeyedObject : IKeyedObject<string> {
        //
        // Constructor
        //

        /// <summary>
        /// Constructor
        /// </summary>
        public OrderedSet() {
        }
        public OrderedSet(List<TKeyedObject> other)
          : base(other) {
        }
        public OrderedSet(OrderedSet<TKeyedObject> other)
          : base(other) {
        }        

        //
        // OrderedSet members
        //
        protected override bool EqualKey(string key1, string key2) {
            // Case-insensitive comparison means "Alpha" and "ALPHA" count as the same key, so only
            // one of them can be kept.
            return Utilities.Strings.EqualsIgnoreCase(key1, key2);
        }
    }
}
