using System.Collections;

namespace RentaRel.Framework.Collections
{
    /// <summary>
    /// Contains a set of objects.
    /// </summary>
    public class SortedSet
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:SortedSet"/> class.
        /// </summary>
        public SortedSet() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SortedSet"/> class.
        /// uses the IComparable interface of the object itself.
        /// </summary>
        /// <param name="a_comparer">The a_comparer.</param>
        public SortedSet(IComparer a_comparer)
        {
            // Without a comparer, the SortedList falls back to each key's IComparable. Items that
            // compare equal share one slot even if Equals differs.
            m_comparer = a_comparer;
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // The list is created lazily by Add, so a set that was never added to has nothing to
            // clear.
            if (m_sortedList == null)
                return;

            m_sortedList.Clear();
            m_count = 0;
        }

        /// <summary>
        /// Checks for the presence of the object.
        /// Returns true if the object exists in the hashset.
        /// </summary>
        /// <param name="a_value">The a_value.</param>
        /// <returns>
        ///     <c>true</c> if the specified a_value contains value; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(object a_value)
        {
            // The lookup uses the comparer, so it returns the slot for any value of equal rank.
            // Equals then decides membership.
            object objO = m_sortedList?[a_value];
            if (objO == null)
                return false;

            // A slot holding several equally ranked but unequal items is a MyArrayList, so
            // membership is checked with the list's Equals.
            if (objO is IMyArlMarkerIface)
            {
                return ((ArrayList)objO).Contains(a_value);
            }
            
            return objO.Equals(a_value);
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:SortedSet"/>.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get { return m_count; }
        }

        /// <summary>
        /// Gets the member equivilent to the specified value.
        /// </summary>
        /// <param name="a_value">The a_value.</param>
        /// <returns>The matching value, or null.</returns>
        public object Get(object a_value)
        {
            object objO = m_sortedList?[a_value];
            if (objO == null)
                return null;

            if (objO is IMyArlMarkerIface)
            {
                ArrayList arl = (ArrayList)objO;
                foreach (object obj in arl)
                {
                    if (obj.Equals(a_value))
                        return obj;
                }
                return null;

            }

            return objO.Equals(a_value) ? objO : null;
        }

        /// <summary>
        /// Attempts to add the item to the set.
        /// Returns true if the item was added.
        /// Returns false if the item is already in the set.
        /// </summary>
        /// <param name="a_value">The a_value.</param>
        /// <returns><c>true</c> if value is added, <c>false</c> otherwise</returns>
        public bool Add(object a_value)
        {
            // The list is created on first Add, which is why the other members tolerate a null
            // list.
            if (m_sortedList == null)
                m_sortedList = m_comparer == null ? new SortedList() : new SortedList(m_comparer);

            object objO = m_sortedList[a_value];
            // no value at this position
            if (objO == null)
            {
                // The value is its own key, so the slot is found by rank alone.
                m_sortedList[a_value] = a_value;
                m_count++;
                return true;
            }

            if (objO is IMyArlMarkerIface)
            {
                ArrayList arl = (ArrayList)objO;
                if (arl.Contains(a_value))
                    return false;

                arl.Add(a_value);
                m_count++;
                return true;
            }
            else
            {
                // we need to know if we are dealing with exactly the same value - because we don't want to end up considering an 'indifferent' object
                // to be the same object as the one we've been asked to add. If we've been asked to add an indifferent object to the set 'Add' will return
                // false which is wrong as it's actually a new object - we return false if the object we've retrieved is 'equal to' the one sent in.
                if (objO.Equals(a_value))
                    return false;

                // The value ranks equal to the stored item but is not Equals to it, so both are
                // kept in one list slot.
                ArrayList arlNew = new MyArrayList();
                arlNew.Add(objO);
                arlNew.Add(a_value);
                // The existing key is reused here. The indexer keeps the key object that is
                // already stored.
                m_sortedList[a_value] = arlNew;
                m_count++;
                return true;
            }

            
        }

        /// <summary>
        /// Removes the specified value if it exists. If the value does not exist, then nothing happens.
        /// Returns the removed value, otherwise returns null.
        /// </summary>
        /// <param name="a_value">The a_value.</param>
        /// <returns>the removed object or null.</returns>
        public object Remove(object a_value)
        {
            object objO = m_sortedList?[a_value];
            if (objO == null)
                return null;

            if (objO is IMyArlMarkerIface)
            {
                ArrayList arl = (ArrayList)objO;
                for (int i = 0; i < arl.Count; i++)
                {
                    // Only the matching item leaves the list. A list emptied this way stays in the
                    // SortedList as an empty slot.
                    if (arl[i].Equals(a_value))
                    {
                        objO = arl[i];
                        arl.RemoveAt(i);
                        m_count--;
                        return objO;
                    }
                }
            }
            else if (objO.Equals(a_value))
            {
                // The slot holds a single item of equal rank. It is removed only when it is
                // Equals to the value, like the list branch.
                m_sortedList.Remove(a_value);
                m_count--;
                return objO;
            }

            return null;
        }

        #region Data Members...

        private IComparer m_comparer;
        private SortedList m_sortedList;
        private int m_count;

        #endregion
    }
}
