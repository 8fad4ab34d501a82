using System;
using System.Collections;

namespace RentaRel.Framework.Collections
{
    /// <summary>
    /// An implementation of a SortedList that allows duplicate keys.
    /// </summary>
    public class SortedMultimap : IEnumerable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:SortedMultimap"/> class.
        /// </summary>
        public SortedMultimap()
        {
            // Each key holds either one value directly or a MyArrayList of values. The marker
            // interface tells the two cases apart, so a plain ArrayList stored as a value is still
            // treated as a single value.
            m_sortedList = new SortedList();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SortedMultimap"/> class.
        /// </summary>
        /// <param name="a_comparer">The a_comparer.</param>
        public SortedMultimap(IComparer a_comparer)
        {
            m_sortedList = new SortedList(a_comparer);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SortedMultimap"/> class.
        /// </summary>
        /// <param name="a_comparer">The a_comparer.</param>
        /// <param name="a_capacity">The a_capacity.</param>
        public SortedMultimap(IComparer a_comparer, int a_capacity)
        {
            m_sortedList = new SortedList(a_comparer, a_capacity);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SortedMultimap"/> class.
        /// </summary>
        /// <param name="a_capacity">The a_capacity.</param>
        public SortedMultimap(int a_capacity)
        {
            m_sortedList = new SortedList(a_capacity);
        }

        /// <summary>
        /// Gets the sorted list.
        /// </summary>
        /// <value>The sorted list.</value>
        public SortedList SortedList
        {
            get 
            { 
                return m_sortedList; 
            }
        }

        /// <summary>
        /// Adds the specified key.
        /// </summary>
        /// <param name="a_key">The key.</param>
        /// <param name="a_value">The value.</param>
        public void Add(object a_key, object a_value)
        {
            // no existing member, easy thing to do
            if (!m_sortedList.ContainsKey(a_key))
            {
                // The first value under a key is stored unwrapped, so a key with one value costs
                // no list.
                m_sortedList.Add(a_key, a_value);
                return;
            }

            object objElementAtKey = m_sortedList[a_key];

            // we might have an existing item there, so look first
            if (objElementAtKey is IMyArlMarkerIface)
            {
                // The cast to ArrayList assumes that only MyArrayList implements the marker
                // interface.
                ArrayList arlElement = (ArrayList)objElementAtKey;
                arlElement.Add(a_value);
                return;
            }

            // single existing member, move the current element into the arraylist
            ArrayList arlNewElement = new MyArrayList();
            arlNewElement.Add(objElementAtKey);
            arlNewElement.Add(a_value);

            // The key is replaced through the indexer, which keeps its sort position. Calling Add
            // here would throw, because the key already exists.
            m_sortedList[a_key] = arlNewElement;
            return;
        }

        /// <summary>
        /// Counts the number of elements at the specified key.
        /// </summary>
        /// <param name="a_key">The key.</param>
        /// <returns>Number of elements.</returns>
        public int CountAtKey(object a_key)
        {
            object objElementAtKey = null;
            if (!m_sortedList.ContainsKey(a_key))
                return 0;
            objElementAtKey = m_sortedList[a_key];

            if (objElementAtKey is IMyArlMarkerIface)
            {
                // A list slot always holds at least two values, since the add path only creates it
                // with two.
                return ((ArrayList)objElementAtKey).Count;
            }

            return 1;
        }

        /// <summary>
        /// Gets the first element at the specified key.
        /// </summary>
        /// <param name="a_key">The key.</param>
        /// <returns>the object</returns>
        public object GetFirstAt(object a_key)
        {
            object objElementAtKey = null;
            if (!m_sortedList.ContainsKey(a_key))
                return null;

            objElementAtKey = m_sortedList[a_key];

            if (objElementAtKey is IMyArlMarkerIface)
            {
                // Index 0 is the value that was added first under this key.
                return ((ArrayList)objElementAtKey)[0];
            }

            return objElementAtKey;
        }

        /// <summary>
        /// Returns the a_idx-th value added under a_key, or null when the key is absent. On a
        /// single-value key, any index but 0 throws. On a list, an index out of range throws from
        /// ArrayList.
        /// </summary>
        public object Get(object a_key, int a_idx)
        {
            object objElementAtKey = null;
            if (!m_sortedList.ContainsKey(a_key))
                return null;

            objElementAtKey = m_sortedList[a_key];

            if (objElementAtKey is IMyArlMarkerIface)
            {
                return ((ArrayList)objElementAtKey)[a_idx];
            }
            else
            {
                if (a_idx == 0)
                    return objElementAtKey;
            }

            throw new ArgumentOutOfRangeException("a_idx");
        }

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that can iterate through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            // Enumeration yields the values in key order, flattening each list, and never yields
            // the keys.
            return new MySortedMultiMapForwardEnumerator(this);
        }

        #endregion

        #region Data Members...

        private readonly SortedList m_sortedList;

        #endregion
    }

    internal class MyArrayList : ArrayList, IMyArlMarkerIface
    {
    }

    #region Enumerator class...

    /// <summary>
    /// Walks the sorted values, stepping into each list slot before moving to the next key.
    /// </summary>
    internal class MySortedMultiMapForwardEnumerator : IEnumerator
    {
        internal MySortedMultiMapForwardEnumerator(SortedMultimap a_smm)
        {
            m_smm = a_smm;
            m_enrSortedList = m_smm.SortedList.Values.GetEnumerator();
        }

        #region Data Members...

        private readonly SortedMultimap m_smm;
        private IEnumerator m_enrSortedList;
        private IEnumerator m_enrArraylist;

        #endregion

        #region IEnumerator Members

        /// <summary>
        /// Sets the enumerator to its initial position, which is before the first element in the collection.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">The collection was modified after the enumerator was created.</exception>
        public void Reset()
        {
            m_enrSortedList.Reset();
            // Clearing the inner enumerator makes the next MoveNext start again from the outer
            // list.
            m_enrArraylist = null;
        }

        /// <summary>
        /// Gets the current element in the collection.
        /// </summary>
        /// <returns>
        /// The current element in the collection.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">The enumerator is positioned before the first element of the collection or after the last element. </exception>
        public object Current
        {
            get 
            {
                // While a list slot is being walked, the current item comes from that list, not
                // from the slot itself.
                if (m_enrArraylist != null)
                {
                    return m_enrArraylist.Current;
                }
                
                return m_enrSortedList.Current; 
            }
        }

        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns>
        /// true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">The collection was modified after the enumerator was created.</exception>
        public bool MoveNext()
        {
            // The inner list is drained first. Only when it is exhausted does the outer enumerator
            // advance.
            if (m_enrArraylist != null)
            {
                if (m_enrArraylist.MoveNext())
                    return true;
            }

            m_enrArraylist = null;

            // The loop only repeats when a list slot is empty, which the add paths never produce.
            while (true)
            {
                // there are no enum items here, so quit now
                if (!m_enrSortedList.MoveNext())
                    return false;

                // move the plonker to somewhere we can deal with it
                object obj = m_enrSortedList.Current;

                // if we've got an array list, then handle it
                if (obj is IMyArlMarkerIface)
                {
                    ArrayList arlSub = (ArrayList)obj;
                    m_enrArraylist = arlSub.GetEnumerator();
                    // move onto the first item in the list
                    if (m_enrArraylist.MoveNext())
                        return true;
                }
                else
                {
                    // we cannot populate the child object - so we don't - we just return the item
                    return true;
                }
            }
        }

        #endregion
    }

    #endregion
}
