/*
 * Lets an object expose a read-write key of comparable type.
 */
using System;

namespace GalbeRel.AutomationCore.Collections
{
    public interface IKeyedObject<TKey> where TKey : IComparable<TKey>
    {
        TKey Key { get; set; }
    }
}
