/*
 * Combines the non-generic ordered dictionary with a typed IDictionary, adding typed access by
 * position and insertion at a given index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace RentaRel.Framework.Collections
{
    public interface IOrderedDictionary<TKey, TValue> : IOrderedDictionary, IDictionary<TKey, TValue>
    {
        new TValue this[int a_index] { get; set; }
        int Add( TKey a_key, TValue a_value );
        void Insert( int a_index, TKey a_key, TValue a_value );
    }
}
