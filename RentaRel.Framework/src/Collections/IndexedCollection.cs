using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;

namespace RentaRel.Framework.Collections
{
	/// <summary>
	/// Kolekcja ze wskazaniem na pole wyszukiwania
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class IndexedCollection<T> : ICollection<T>
	{
		/// <summary>
		/// Items stay in insertion order. m_dicIndex maps the chosen member's value to an item, and
		/// a later item with the same key replaces the earlier one in the index while both remain
		/// in the list.
		/// </summary>
		private List<T> arl = new List<T>();

		private Dictionary<Object, T> m_dicIndex = new Dictionary<object, T>();

		FieldInfo m_fldAccess;
		PropertyInfo m_propAccess;

		/// <summary>
		/// Wskazuje pole wyszukiwania
		/// </summary>
		/// <param name="a_indexKeyName"></param>
		public void Index(String a_indexKeyName)
		{
			// When both a field and a property have this name, the field wins, because Index(T)
			// and GetKey check it first.
			m_fldAccess = typeof(T).GetField(a_indexKeyName, BindingFlags.Instance | BindingFlags.Public);
			m_propAccess = typeof(T).GetProperty(a_indexKeyName, BindingFlags.Instance | BindingFlags.Public);
			// jeżeli nie ma pola, to musi być właściwość do odczytu
			if (m_fldAccess == null)
			{
				if (m_propAccess == null || !m_propAccess.CanRead)
				{
					throw new ArgumentException("No such field or property: " + a_indexKeyName);
				}
			}

			// tworzymy indeks od nowa
			m_dicIndex.Clear();
			// The index is rebuilt from every current item, so a member can be chosen after items
			// were added.
			foreach (T item in this)
			{
				Index(item);
			}
		}

		/// <summary>
		/// Metoda zwraca element o danym indeksie
		/// </summary>
		/// <param name="a_index"></param>
		/// <returns></returns>
		public T GetAt(int a_index)
		{
			return arl[a_index];
		}

		/// <summary>
		/// Metoda wskazuje, czy w kolekcji istnieje element o zadanym kluczu wyszukiwania
		/// </summary>
		/// <param name="a_key"></param>
		/// <returns></returns>
		public bool Contains(Object a_key)
		{
			return m_dicIndex.ContainsKey(a_key);
		}

		/// <summary>
		/// Metoda zwraca element o zadanym kluczu wyszukiwania
		/// </summary>
		/// <param name="a_key"></param>
		/// <returns></returns>
		public T this[Object a_key]
		{
			get
			{
				return m_dicIndex[a_key];
			}
		}

		public void CopyTo(T[] a_array, int a_arrayIndex)
		{
			arl.CopyTo(a_array, a_arrayIndex);
		}

		public int Count
		{
			get { return arl.Count; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			// Enumeration throws InvalidOperationException if the list changes meanwhile.
			return arl.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return arl.GetEnumerator();
		}

		public void Add(T a_item)
		{
			arl.Add(a_item);
			// Until Index(string) has been called, no member is chosen and the item goes into the
			// list only.
			Index(a_item);
		}

		public void Clear()
		{
			arl.Clear();
			m_dicIndex.Clear();
		}

		public bool Contains(T a_item)
		{
			return arl.Contains(a_item);
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(T a_item)
		{
			Object a_key = GetKey(a_item);
			bool removed = arl.Remove(a_item);
			T indexed;
			if (removed && a_key != null && m_dicIndex.TryGetValue(a_key, out indexed)
				&& EqualityComparer<T>.Default.Equals(indexed, a_item))
			{
				m_dicIndex.Remove(a_key);
				foreach (T item in arl)
				{
					if (Object.Equals(GetKey(item), a_key))
					{
						Index(item);
					}
				}
			}
			return removed;
		}

		private void Index(T a_item)
		{
			if (m_fldAccess != null)
			{
				// A null member value makes Dictionary throw ArgumentNullException.
				m_dicIndex[m_fldAccess.GetValue(a_item)] = a_item;
			}
			else if (m_propAccess != null)
			{
				m_dicIndex[m_propAccess.GetValue(a_item, null)] = a_item;
			}
		}

		private object GetKey(object a_item)
		{
			if (m_fldAccess != null)
			{
				return m_fldAccess.GetValue(a_item);
			}
			else if (m_propAccess != null)
			{
				return m_propAccess.GetValue(a_item, null);
			}
			return null;
		}
	}
}
