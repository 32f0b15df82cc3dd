/*
 * Specializes the ordered set for elements that carry their own key. Lookup and duplicate
 * detection compare element keys through EqualKey, and elements without a key are rejected. The
 * string-keyed variant changes only EqualKey, so every lookup, Add and Remove in it goes through
 * Strings.EqualsIgnoreCase. Sort orders the entries in place by key.
 */
using GalbeRel.AutomationCore.Utilities;
using System;
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.Collections
{
    public class OrderedSet<TKey,TKeyedObject> : AbstractOrderedSet<TKey,TKeyedObject>
        where TKey : IComparable<TKey>
        where TKeyedObject : IKeyedObject<TKey>
    {
        public OrderedSet()
            : base()
        { }
       
        public OrderedSet(List<TKeyedObject> other)
            : base(other)
        { }

        public OrderedSet(OrderedSet<TKey,TKeyedObject> other)
            : base(other)
        { }

        protected override bool IsValid(TKeyedObject value)
        {
            if (!base.IsValid(value))
            {
                return false;
            }
            // A keyed object with a null key is dropped silently here; only a null element itself
            // gets the base class warning.
            if (value.Key == null)
            {
                return false;
            }
            return true;
        }

        protected override bool IsEqual(TKeyedObject value, TKey key)
        {
            TKey key1 = (value == null) ? default(TKey) : value.Key;
            return EqualKey(key1, key);
        }

        /// <summary>
        /// Two elements count as equal when their keys match, so Add ignores a second element whose
        /// key is already present even if its other data differs.
        /// </summary>
        protected override bool IsEqual(TKeyedObject value1, TKeyedObject value2)
        {
            TKey key1 = (value1 == null) ? default(TKey) : value1.Key;
            TKey key2 = (value2 == null) ? default(TKey) : value2.Key;
            return EqualKey(key1, key2);
        }

        public List<TKey> GetKeys()
        {
            List<TKey> list = new List<TKey>();
            // Locks the same monitor as the base class methods, so Add and Remove cannot change
            // the entries while the keys are copied.
            lock (this)
            {
                foreach (TKeyedObject keyedObject in this)
                {
                    list.Add(keyedObject.Key);
                }
            }
            return list;
        }

        public void Sort()
        {
            Sort(delegate(TKeyedObject x, TKeyedObject y)
            {
                TKey keyx = x.Key;
                TKey keyy = y.Key;
                // An element with a null key compares lower and sorts before keyed ones.
                if (keyx == null)
                {
                    return -1;
                }
                if (keyy == null)
                {
                    return 1;
                }                
                return keyx.CompareTo(keyy);
            });
        }
    }

    public class OrderedSet<TKeyedObject> : OrderedSet<string, TKeyedObject>
        where TKeyedObject : IKeyedObject<string>
    {
        public OrderedSet()
            : base()
        { }

        public OrderedSet(List<TKeyedObject> other)
            : base(other)
        { }

        public OrderedSet(OrderedSet<TKeyedObject> other)
            : base(other)
        { }

        protected override bool EqualKey(string key1, string key2)
        {
            return Strings.EqualsIgnoreCase(key1, key2);
        }
    }
}
