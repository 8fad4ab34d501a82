using System;
using System.Collections;

namespace RentaRel.Framework.Collections
{
	/// <summary>
	/// Reperezentuje mapę (słownik) stringów,
	/// gdzie indeksy są intami
	/// </summary>
	public class IntStringMap: IEnumerable
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_mapSize"></param>
		/// <param name="a_bucketBits"></param>
		public IntStringMap(int a_mapSize, int a_bucketBits) :
			this(a_mapSize, a_bucketBits, a_mapSize)
		{
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_mapSize"></param>
		/// <param name="a_bucketBits"></param>
		/// <param name="a_nCountSize"></param>
		public IntStringMap(int a_mapSize, int a_bucketBits, int a_nCountSize)
		{
			// Requires more than one bucket's worth of keys. For example, size 1024 with 4 bits
			// gives 64 buckets of 16 slots, covering keys 0..1023.
			if (a_mapSize <= (1 << a_bucketBits))
			{
				throw new ArgumentException("Map size smaller than bucket size");
			}

			// The shift truncates, so a size that isn't a multiple of the bucket size loses its
			// tail. For example, 1000 >> 4 = 62 buckets, covering keys 0..991.
			m_map = new string[a_mapSize >> a_bucketBits][];

			// Keys are recorded in first-insertion order for enumeration, so a_nCountSize caps how
			// many slots can go from empty to filled.
			m_order = new int[a_nCountSize];

			m_bucketBitsCount = a_bucketBits;

			CountBitMask();
		}

		/// <summary>
		/// Metoda prywatna wspólna dla Add i operatora[]=
		/// </summary>
		/// <param name="a_key"></param>
		/// <param name="a_value"></param>
		private void Add(int a_key, string a_value, bool a_adding)
		{
			// High bits choose the bucket and low bits the slot. Buckets are allocated on first
			// write. A negative key yields a negative bucket index and throws
			// IndexOutOfRangeException.
			int nBucketIndex = a_key >> m_bucketBitsCount;
			if (m_map[nBucketIndex] == null)
			{
				m_map[nBucketIndex] = new string[1 << m_bucketBitsCount];
			}

			// A null slot means absent, so a null value cannot be told apart from a missing key.
			if (m_map[nBucketIndex][a_key & m_bucketMask] == null)
			{
				// The count grows only when a slot goes from empty to filled. Overwriting through
				// the indexer leaves it unchanged.
				m_order[m_count] = a_key;
				m_count++;
			}
			else if(a_adding)
			{
				// Only Add rejects an occupied slot; the indexer setter overwrites it.
				throw new ArgumentException("Element already in dictionary");
			}

			m_map[nBucketIndex][a_key & m_bucketMask] = a_value;
		}

		/// <summary>
		/// Dodaje element do słownika
		/// </summary>
		/// <param name="a_key"></param>
		/// <param name="a_value"></param>
		public void Add(int a_key, string a_value)
		{
			Add(a_key, a_value, true);
		}

		/// <summary>
		/// Usuwa odwołanie do zadanego indeksu
		/// </summary>
		/// <param name="a_key"></param>
		public void Remove(int a_key)
		{
			int nBucketIndex = a_key >> m_bucketBitsCount;
			if (m_map[nBucketIndex] == null || m_map[nBucketIndex][a_key & m_bucketMask] == null)
			{
				return;
			}

			m_map[nBucketIndex][a_key & m_bucketMask] = null;

			int nPos = Array.IndexOf(m_order, a_key, 0, m_count);
			Array.Copy(m_order, nPos + 1, m_order, nPos, m_count - nPos - 1);
			m_count--;
		}

		/// <summary>
		/// Zwraca element o zadanym indeksie
		/// </summary>
		/// <param name="a_key"></param>
		/// <returns></returns>
		public string this[int a_key]
		{
			get
			{
				// Reading a key in an unallocated bucket returns null without allocating the
				// bucket.
				return
					m_map[a_key >> m_bucketBitsCount] == null
						? null
						: m_map[a_key >> m_bucketBitsCount][a_key & m_bucketMask];
			}

			set
			{
				Add(a_key, value, false);
			}
		}

		/// <summary>
		/// Zwraca ilość elementów
		/// </summary>
		public int Count
		{
			get
			{
				return m_count;
			}
		}

		/// <summary>
		/// Wskazuje, czy w słowniku znajduje się zadany klucz
		/// </summary>
		/// <param name="a_nKey"></param>
		/// <returns></returns>
		public bool ContainsKey(int a_nKey)
		{
			return m_map[a_nKey >> m_bucketBitsCount] != null && m_map[a_nKey >> m_bucketBitsCount][a_nKey & m_bucketMask] != null;
		}

		private class FastMapEnumerator: IDictionaryEnumerator
		{
			public FastMapEnumerator(RentaRel.Framework.Collections.IntStringMap a_map)
			{
				m_currentMap = a_map;
				m_index = -1;
			}

			public void Reset()
			{
				m_index = -1;
			}

			public object Current
			{
				get
				{
					return Entry;
				}
			}

			public bool MoveNext()
			{
				// Walks m_order in insertion order, yielding exactly m_count entries.
				if (m_index + 1 < m_currentMap.m_count)
				{
					m_index++;
					return true;
				}
				return false;
			}

			public object Key
			{
				get
				{
					return m_currentMap.m_order[m_index];
				}
			}

			public object Value
			{
				get
				{
					// The value is read from the map when requested, not captured when the
					// enumerator was created.
					return m_currentMap[m_currentMap.m_order[m_index]];
				}
			}

			public DictionaryEntry Entry
			{
				get
				{
					return new DictionaryEntry(Key, Value);
				}
			}

			private RentaRel.Framework.Collections.IntStringMap m_currentMap;

			private int m_index;
		}

		public IEnumerator GetEnumerator()
		{
			return new FastMapEnumerator(this);
		}

		#region Data

		/// <summary>
		/// Tablica
		/// </summary>
		private string[][] m_map;

		/// <summary>
		/// Wektor kolejności
		/// </summary>
		private int[] m_order;

		/// <summary>
		/// Ilość elementów
		/// </summary>
		private int m_count;

		/// <summary>
		/// Ilość bitów "Bucket"
		/// </summary>
		private int m_bucketBitsCount;

		/// <summary>
		/// Maska wyboru "Bucket"
		/// </summary>
		private int m_bucketMask;

		#endregion

		#region Helpers

		/// <summary>
		/// Tworzy maskę bitową
		/// </summary>
		private void CountBitMask()
		{
			// The mask is 2^bits - 1. For example, 4 bits give 15, which selects the slot within a
			// bucket.
			m_bucketMask = 0;
			for (int i = 0; i < m_bucketBitsCount; i++)
			{
				m_bucketMask |= (1 << i);
			}
		}

		#endregion
	}
}
