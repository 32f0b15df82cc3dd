/*
 * Keeps disposable objects in an ordered map by key, rejecting null keys, null values and
 * duplicate keys. Each object is dropped from the map when it raises DisposedEvent. GetObject
 * returns null for disposed objects. The class does no locking, so callers such as
 * FileShareManager serialize access themselves.
 */
using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Logging;
using System.Collections.Generic;

namespace GalbeRel.AutomationCore {
    public class ObjectRegistry<TKey, TValue> where TValue: class, IDisposable2 {

        private OrderedMap<TKey, TValue> map;

        public ObjectRegistry() {
            this.map = new OrderedMap<TKey, TValue>();
        }

        public int Count {
            get { return this.map.Count; }
        }

        public List<TValue> Objects {
            get { return this.map.GetValues(); }
        }

        public bool Register(TKey key, TValue value) {
            if(key == null || value == null) {
                Logger.Warning("Illegal key/value pair :" + key + " - " + value);
                return false;
            }

            if(this.map.ContainsKey(key)) {
                return false;
            }

            this.map.Add(key, value);
            if (value != null) {
                // Subscribing here lets a disposed object remove itself from the map without the
                // owner calling anything.
                value.DisposedEvent += new DisposedHandler(OnDisposed);
            }
            return true;
        }

        private void OnDisposed(object o)
        {
            // Removes by value, so the key does not need to be known.
            this.map.RemoveValue(o as TValue);
        }

        public TValue GetObject(TKey key) {
            TValue value = this.map[key];
            // Also filters out objects that are marked disposed but are still in the map.
            if (value != null && !value.IsDisposed) {
                return value;
            }

            return null;
        }
    }
}
