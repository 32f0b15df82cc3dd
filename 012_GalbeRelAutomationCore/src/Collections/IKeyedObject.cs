using System;

namespace GalbeRel.AutomationCore.Collections
{
	/// <summary>
	/// API for objects that have a key.
	/// </summary>
	public interface IKeyedObject<TKey> where TKey : IComparable<TKey> 
	{
		/// <summary>
		/// The object's key.
		/// </summary>
		TKey Key {set;get;}
	}
}
