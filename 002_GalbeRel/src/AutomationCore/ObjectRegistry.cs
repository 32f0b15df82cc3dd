/*
 * Insertion-ordered map from keys to disposable objects that removes each object when it raises
 * its disposed event. Register returns false for null keys or values (with a warning) and for keys
 * already present (silently), leaving the existing entry in place. GetObject returns null for an
 * object that reports itself disposed.
 */
using System.Collections.Generic;
using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore
{
	public class ObjectRegistry<TKey, TValue> where TValue:class, IDisposable2
	{
		// Constructor ////////////////////////////////////////////////////////
		
		public ObjectRegistry()
		{
			this.map = new OrderedMap<TKey, TValue>();
		}

		// Public methods /////////////////////////////////////////////////////
		
		public int Count
		{
			get
			{
				return map.Count;
			}
		}
		
		public List<TValue> Objects
		{
			get
			{
				return map.GetValues();
			}
		}

		public bool Register(TKey key, TValue value)
		{
			// For a value-type key such as int, the key is never null, so only the value check
			// applies.
			if (key == null || value == null)
			{
				Logger.Warning("Illegal key/value pair :" + key +  " - " + value);
				return false;
			}

			if (map.ContainsKey(key))
			{
				return false;
			}

			map.Add(key, value);

			if (value != null)
			{
				// Subscribing here lets a disposed object remove itself from the map without the
				// owner calling anything.
				value.DisposedEvent += new DisposedHandler(OnDisposed);
			}

			return true;
		}

		// Private helpers ////////////////////////////////////////////////////
		
		private void OnDisposed(object o)
		{
			// Removal is by value; a sender that is not a TValue turns into null here.
			map.RemoveValue(o as TValue);
		}
		
		public TValue GetObject(TKey key)
		{
			TValue value = map[key];
			// Covers an object that reports itself disposed but is still in the map.
			if (value != null && !value.IsDisposed)
			{
				return value;
			}

			return null;
		}

		// Member variables ///////////////////////////////////////////////////
		
		private OrderedMap<TKey, TValue> map;
	}
}
