using System;
using System.Collections;
using System.Runtime.Serialization;

namespace RentaRel.Framework.Collections
{
	/// <summary>
	/// Zbiór szybki na odczyt
	/// Znajdowanie elementów ma złożnoć O(1)
	/// </summary>
	[Serializable]
	[Obsolete("Od Framework 3.5 używać klasy System.Collections.Generic.HashSet")]
	public class FastSet : Hashtable
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		public FastSet()
			: base()
		{
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_ht"></param>
		public FastSet( Hashtable a_ht )
			: base( a_ht )
		{
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_capacity"></param>
		public FastSet( int a_capacity )
			: base( a_capacity )
		{
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_info"></param>
		/// <param name="a_context"></param>
		protected FastSet( SerializationInfo a_info, StreamingContext a_context )
			: base( a_info, a_context )
		{
		}

		/// <summary>
		/// Dodaje element do zbioru
		/// </summary>
		/// <param name="a_item"></param>
		public void Add( object a_item )
		{
			// Adding an existing element is ignored, where Hashtable.Add would throw for a
			// duplicate key.
			if( ContainsKey( a_item ) )
			{
				return;
			}

			// Elements live only as keys; the stored value is always null.
			base.Add( a_item, null );
		}

		/// <summary>
		/// Zwraca wszystkie elementy w kolekcji w postaci listy prostej
		/// </summary>
		/// <returns></returns>
		public ArrayList ToArrayList()
		{
			ArrayList arl = new ArrayList();

			// Because the static type is FastSet, foreach binds to the keys-only GetEnumerator
			// below, so each obj is an element, not a DictionaryEntry.
			foreach( object obj in this )
			{
				arl.Add( obj );
			}

			return arl;
		}

		/// <summary>
		/// Zwraca informację czy w kolekcji znajduje się taki element
		/// </summary>
		/// <param name="a_obj"></param>
		/// <returns></returns>
		public bool this[ object a_obj ]
		{
			// Returns membership only. There is no setter, so assigning through this indexer on a
			// FastSet-typed variable does not compile.
			get
			{
				return ContainsKey( a_obj );
			}
		}

		/// <summary>
		/// Operator sumy zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_set1"></param>
		/// <param name="a_set2"></param>
		/// <returns></returns>
		public static FastSet operator |( FastSet a_set1, FastSet a_set2 )
		{
			if( a_set1 == null )
			{
				throw new ArgumentNullException( "a_set1" );
			}

			if( a_set2 == null )
			{
				throw new ArgumentNullException( "a_set2" );
			}

			// Copies the larger set and adds the smaller one, so Add runs min(N, M) times. For
			// example, sets of 1000 and 10 elements cost 10 Add calls.
			if( a_set1.Count > a_set2.Count )
			{
				// The copy is a new table, so neither operand is changed.
				FastSet a_sumSet = new FastSet( a_set1 );

				foreach( object obj in a_set2 )
				{
					a_sumSet.Add( obj );
				}

				return a_sumSet;
			}
			else
			{
				FastSet a_sumSet = new FastSet( a_set2 );

				foreach( object obj in a_set1 )
				{
					a_sumSet.Add( obj );
				}

				return a_sumSet;
			}
		}

		/// <summary>
		/// Metoda sumująca zbiory
		/// O( N )
		/// </summary>
		/// <param name="a_otherSet"></param>
		/// <returns></returns>
		public FastSet Union( FastSet a_otherSet )
		{
			return this | a_otherSet;
		}

		/// <summary>
		/// Metoda modyfikująca zbiór przez sumowanie w nim elementów z drugiego zbioru
		/// O( N )
		/// </summary>
		/// <param name="a_otherSet"></param>
		public void UnionModify( FastSet a_otherSet )
		{
			if( a_otherSet == null )
			{
				throw new ArgumentNullException( "a_otherSet" );
			}

			foreach( object obj in a_otherSet )
			{
				Add( obj );
			}
		}

		/// <summary>
		/// Operator części wspólnej zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_set1"></param>
		/// <param name="a_set2"></param>
		/// <returns></returns>
		public static FastSet operator &( FastSet a_set1, FastSet a_set2 )
		{
			if( a_set1 == null )
			{
				throw new ArgumentNullException( "a_set1" );
			}

			if( a_set2 == null )
			{
				throw new ArgumentNullException( "a_set2" );
			}

			FastSet a_common = new FastSet();

			// Probes the larger set while walking the smaller one. When the counts are equal,
			// a_set1 is walked.
			FastSet a_lessElementsSet =		a_set1.Count > a_set2.Count ? a_set2 : a_set1;
			FastSet a_moreElementsSet =		a_set1.Count > a_set2.Count ? a_set1 : a_set2;

			foreach( object a_item in a_lessElementsSet )
			{
				if( a_moreElementsSet.Contains( a_item ) )
				{
					a_common.Add( a_item );
				}
			}

			return a_common;
		}

		/// <summary>
		/// Metoda zwracająca część wspólną zbiorów
		/// </summary>
		/// <param name="a_otherSet"></param>
		/// <returns></returns>
		public FastSet Intersection( FastSet a_otherSet )
		{
			return this & a_otherSet;
		}

		/// <summary>
		/// Metoda modyfikująca zbiór przez pozostawienie w nim 
		/// elementów zarówno w pierwszy, jak i drugi
		/// </summary>
		/// <param name="a_otherSet"></param>
		public void IntersectionModify( FastSet a_otherSet )
		{
			// The intersection is built into a new set before Clear, because clearing first would
			// empty this, which is one of the operands. A null argument throws from the operator
			// before anything is cleared.
			FastSet intersectionSet = a_otherSet & this;

			Clear();

			foreach( object obj in intersectionSet )
			{
				Add( obj );
			}
		}

		/// <summary>
		/// Operator zbioru symetrycznej różnicy zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_set1"></param>
		/// <param name="a_set2"></param>
		/// <returns></returns>
		public static FastSet operator ^( FastSet a_set1, FastSet a_set2 )
		{
			// Common elements are dropped and elements found only in a_set2 are added. For
			// example, {1,2,3} ^ {3,4} gives {1,2,4}.
			FastSet a_symmmetricDifference = new FastSet( a_set1 );

			if( a_set2 == null )
			{
				throw new ArgumentNullException( "a_set2" );
			}

			foreach( object a_item in a_set2 )
			{
				if( a_symmmetricDifference.Contains( a_item ) )
				{
					a_symmmetricDifference.Remove( a_item );
				}
				else
				{
					a_symmmetricDifference.Add( a_item );
				}
			}

			return a_symmmetricDifference;
		}

		/// <summary>
		/// Metoda zwracająca symetryczną różnicę zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_otherSet"></param>
		/// <returns></returns>
		public FastSet ExclusiveOr( FastSet a_otherSet )
		{
			return this ^ a_otherSet;
		}

		/// <summary>
		/// Metoda modyfikująca zbiór przez zabranie z niego elementów z drugiego 
		/// zbioru, jeśli są one wspólne, i dodanie brakujących elementów.
		/// </summary>
		/// <param name="a_otherSet"></param>
		public void ExclusiveOrModify( FastSet a_otherSet )
		{
			if( a_otherSet == null )
			{
				throw new ArgumentNullException( "a_otherSet" );
			}

			foreach( object obj in a_otherSet )
			{
				if( Contains( obj ) )
				{
					Remove( obj );
				}
				else
				{
					Add( obj );
				}
			}
		}

		/// <summary>
		/// Operator różnicy zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_set1"></param>
		/// <param name="a_set2"></param>
		/// <returns></returns>
		public static FastSet operator -( FastSet a_set1, FastSet a_set2 )
		{
			// Elements found only in a_set2 are ignored. For example, {1,2,3} - {2,5} gives {1,3}.
			FastSet a_difference = new FastSet( a_set1 );

			if( a_set2 == null )
			{
				throw new ArgumentNullException( "a_set2" );
			}

			foreach( object a_item in a_set2 )
			{
				if( a_difference.Contains( a_item ) )
				{
					a_difference.Remove( a_item );
				}
			}

			return a_difference;
		}

		/// <summary>
		/// Metoda zwracająca różnicę zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_otherSet"></param>
		/// <returns></returns>
		public FastSet Difference( FastSet a_otherSet )
		{
			return this - a_otherSet;
		}

		/// <summary>
		/// Metoda modyfikująca zbiór przez zabranie z niego elementów z drugiego 
		/// zbioru, abo elementów wspólnych z drugim zbiorem.
		/// </summary>
		/// <param name="a_otherSet"></param>
		public void DifferenceModify( FastSet a_otherSet )
		{
			if( a_otherSet == null )
			{
				throw new ArgumentNullException( "a_otherSet" );
			}

			foreach( object a_item in a_otherSet )
			{
				if( Contains( a_item ) )
				{
					Remove( a_item );
				}
			}
		}

		/// <summary>
		/// Hides Hashtable.GetEnumerator only for FastSet-typed references. Through a Hashtable or
		/// IDictionary reference, enumeration still yields DictionaryEntry pairs.
		/// </summary>
		public new IEnumerator GetEnumerator()
		{
			return Keys.GetEnumerator();
		}
	}
}
