using System;
using System.Collections;

namespace RentaRel.Framework.Collections
{
	/// <summary>
	/// Przechowuje elementy zbioru z eliminacją duplikatów
	/// O( N )
	/// </summary>
	[Obsolete("Od Framework 3.5 używać klasy System.Collections.Generic.HashSet")]
	public class Set : ArrayList
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		public Set()
			: base()
		{
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_otherSet"></param>
		public Set(ArrayList a_otherSet)
			: base(a_otherSet)
		{
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_capacity"></param>
		public Set(int a_capacity)
			: base(a_capacity)
		{
		}

		/// <summary>
		/// Dodaje element do zbioru
		/// </summary>
		/// <param name="a_item"></param>
		/// <returns></returns>
		public override int Add(object a_item)
		{
			// Duplicates are found with IndexOf using Equals, a linear scan, so each Add costs
			// O(N). For a duplicate, the existing index is returned.
			int pos = IndexOf(a_item);

			if (pos >= 0)
			{
				return pos;
			}

			// Only Add checks for duplicates; the inherited Insert and indexer setter do not go
			// through it.
			return base.Add(a_item);
		}
		#region operator |
		/// <summary>
		/// Operator sumy zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_set1"></param>
		/// <param name="a_set2"></param>
		/// <returns></returns>
		public static Set operator |(Set a_set1, Set a_set2)
		{
			if (a_set1 == null)
			{
				throw new ArgumentNullException("a_set1");
			}

			if (a_set2 == null)
			{
				throw new ArgumentNullException("a_set2");
			}

			// Copies the larger set and adds the smaller set's items, each with a linear duplicate
			// scan. The larger set's elements come first in the result.
			if (a_set1.Count > a_set2.Count)
			{
				Set a_sumSet = new Set(a_set1);

				foreach (object obj in a_set2)
				{
					a_sumSet.Add(obj);
				}

				return a_sumSet;
			}
			else
			{
				Set a_sumSet = new Set(a_set2);

				foreach (object obj in a_set1)
				{
					a_sumSet.Add(obj);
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
		public Set Union(Set a_otherSet)
		{
			return this | a_otherSet;
		}

		/// <summary>
		/// Metoda modyfikująca zbiór przez sumowanie w nim elementów z drugiego zbioru
		/// O( N )
		/// </summary>
		/// <param name="a_otherSet"></param>
		public void UnionModify(Set a_otherSet)
		{
			if (a_otherSet == null)
			{
				throw new ArgumentNullException("a_otherSet");
			}

			foreach (object obj in a_otherSet)
			{
				Add(obj);
			}
		}
		#endregion operator |
		#region operator &
		/// <summary>
		/// Operator części wspólnej zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_set1"></param>
		/// <param name="a_set2"></param>
		/// <returns></returns>
		public static Set operator &(Set a_set1, Set a_set2)
		{
			if (a_set1 == null)
			{
				throw new ArgumentNullException("a_set1");
			}

			if (a_set2 == null)
			{
				throw new ArgumentNullException("a_set2");
			}

			Set setCommon = new Set();

			// Walks the smaller set, so the result follows that set's order.
			Set setSmaller = (a_set1.Count > a_set2.Count) ? a_set2 : a_set1;

			foreach (object obj in setSmaller)
			{
				if (a_set1.Contains(obj) && a_set2.Contains(obj))
				{
					setCommon.Add(obj);
				}
			}

			return setCommon;
		}

		/// <summary>
		/// Metoda zwracająca część wspólną zbiorów
		/// </summary>
		/// <param name="a_otherSet"></param>
		/// <returns></returns>
		public Set Intersection(Set a_otherSet)
		{
			return this & a_otherSet;
		}

		/// <summary>
		/// Metoda modyfikująca zbiór przez pozostawienie w nim 
		/// elementów zarówno w pierwszy, jak i drugi
		/// </summary>
		/// <param name="a_otherSet"></param>
		public void IntersectionModify(Set a_otherSet)
		{
			// The intersection is built before Clear, since this is an operand. AddRange bypasses
			// the duplicate check but is given a set without duplicates.
			Set intersectionSet = a_otherSet & this;

			Clear();

			AddRange(intersectionSet);
		}
		#endregion operator &
		#region operator ^
		/// <summary>
		/// Operator zbioru symetrycznej różnicy zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_set1"></param>
		/// <param name="a_set2"></param>
		/// <returns></returns>
		public static Set operator ^(Set a_set1, Set a_set2)
		{
			// The result keeps a_set1's order minus the common elements, then appends the elements
			// found only in a_set2. For example, {1,2,3} ^ {3,4} gives {1,2,4}.
			Set symmmetricDifference = new Set(a_set1);

			if (a_set2 == null)
			{
				throw new ArgumentNullException("a_set2");
			}

			foreach (object a_item in a_set2)
			{
				if (symmmetricDifference.Contains(a_item))
				{
					// ArrayList.Remove drops the first occurrence, which is enough because Add
					// keeps each element at most once.
					symmmetricDifference.Remove(a_item);
				}
				else
				{
					symmmetricDifference.Add(a_item);
				}
			}

			return symmmetricDifference;
		}

		/// <summary>
		/// Metoda zwracająca symetryczną różnicę zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_otherSet"></param>
		/// <returns></returns>
		public Set ExclusiveOr(Set a_otherSet)
		{
			return this ^ a_otherSet;
		}

		/// <summary>
		/// Metoda modyfikująca zbiór przez zabranie z niego elementów z drugiego 
		/// zbioru, jeśli są one wspólne, i dodanie brakujących elementów.
		/// </summary>
		/// <param name="a_otherSet"></param>
		public void ExclusiveOrModify(Set a_otherSet)
		{
			if (a_otherSet == null)
			{
				throw new ArgumentNullException("a_otherSet");
			}

			foreach (object obj in a_otherSet)
			{
				if (Contains(obj))
				{
					Remove(obj);
				}
				else
				{
					Add(obj);
				}
			}
		}
		#endregion operator ^
		#region operator -
		/// <summary>
		/// Operator różnicy zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_set1"></param>
		/// <param name="a_set2"></param>
		/// <returns></returns>
		public static Set operator -(Set a_set1, Set a_set2)
		{
			// Elements found only in a_set2 are ignored. For example, {1,2,3} - {2,5} gives {1,3}.
			Set difference = new Set(a_set1);

			if (a_set2 == null)
			{
				throw new ArgumentNullException("a_set2");
			}

			foreach (object a_item in a_set2)
			{
				if (difference.Contains(a_item))
				{
					difference.Remove(a_item);
				}
			}

			return difference;
		}

		/// <summary>
		/// Metoda zwracająca różnicę zbiorów
		/// O( N )
		/// </summary>
		/// <param name="a_otherSet"></param>
		/// <returns></returns>
		public Set Difference(Set a_otherSet)
		{
			return this - a_otherSet;
		}

		/// <summary>
		/// Metoda modyfikująca zbiór przez zabranie z niego elementów z drugiego 
		/// zbioru, abo elementów wspólnych z drugim zbiorem.
		/// </summary>
		/// <param name="a_otherSet"></param>
		public void DifferenceModify(Set a_otherSet)
		{
			if (a_otherSet == null)
			{
				throw new ArgumentNullException("a_otherSet");
			}

			foreach (object a_item in a_otherSet)
			{
				if (Contains(a_item))
				{
					Remove(a_item);
				}
			}
		}
		#endregion operator -
	}
}
