using System;
using System.Collections.Generic;

namespace RentaRel.Framework.Utilities.Builders
{
	/// <summary>
	/// Uproszczenie budowania metody włąsności Equals.
	/// </summary>
	public class EqualsBuilder<T> where T : class
	{
		#region Variables

		/// <summary>Obiekt z którym tem obiekt równa się lub nie</summary>
		private bool m_equals = true;

		#endregion


		#region Constructors

		/// <summary>
		/// Domyślny konstruktor.
		/// </summary>
		public EqualsBuilder(T a_this, T a_other)
		{
			// A null other, or (from the object constructor) one that is not a T, makes the result
			// false and every later Append a no-op.
			if (a_other == null)
			{
				this.m_equals = false;
				return;
			}

			if (a_this == a_other)
			{
				this.m_equals = true;
			}
		}

		/// <summary>
		/// Dwuargumentowy konstruktor.
		/// </summary>
		public EqualsBuilder(T a_this, object a_other) : this(a_this, a_other as T) { }

		#endregion


		#region Properties

		/// <summary>
		/// Czy porównywane obiekty są równe.
		/// </summary>
		public bool AreEquals
		{
			get { return this.m_equals; }
		}

		#endregion


		#region Public operations

		/// <summary>
		/// Lets the base class Equals result join the chain; it is ignored once the result is
		/// already false.
		/// </summary>
		public EqualsBuilder<T> AppendBase(bool a_baseEquals)
		{
			if (this.m_equals)
			{
				this.m_equals = a_baseEquals;
			}
			return this;
		}


		/// <summary>
		/// Porównuje obiekty obsługując proste typy danych, arrraye i klasy implementiujące
		/// interfejs IComparable.
		/// </summary>
		public EqualsBuilder<T> Append(object a_oLhs, object a_oRhs)
		{
			Type type;
			
			//If this already determined not equal we don't need to check further
			if (!m_equals)
				return this;

			//If objects are exactly the same instance (eg: null == null)
			//don't need to check further...they're just duh equal
			if (a_oLhs == a_oRhs)
			{
				return this;
			}

			//If this object is null and the other is not, then we can't be equal
			if(a_oLhs == null || a_oRhs == null) 
			{
				m_equals = false;
				return this;
			}

			// Only the left operand is checked for being an array. Arrays are equal only with the
			// same runtime type, so int[] against long[] is false. Their elements come back
			// through Append(object, object) one by one, so nested arrays are compared the same
			// way.
			type = a_oLhs.GetType();
			// Non-arrays use the left operand's own Equals, so boxed values of different types are
			// unequal, e.g. an int 1 and a long 1.
			if(!type.IsArray)
			{
				// If a > 2-dimensional array, neither the standard
				// equals() method nor this would simply check if each 'row' is the same and just
				// return equals() on the higher dimensioned rows. (ie: it doesn't treat it as a
				// flattened structure when checking for equality) Given we don't know whether this is right or
				// wrong, just use equals.
				m_equals = a_oLhs.Equals(a_oRhs);
			}
			else if(type != a_oRhs.GetType())
			{
				// Here when we compare different dimensions, for example: a boolean[][] to a boolean[] 
				m_equals = false;
			}
			// Array of primitives so just use equals.
			// long[]
			else if (a_oLhs is Int64[])
				this.Append((Int64[]) a_oLhs, (Int64[]) a_oRhs);
			// int[]
			else if (a_oLhs is Int32[])
				this.Append((Int32[]) a_oLhs, (Int32[]) a_oRhs);
			// short[]
			else if (a_oLhs is Int16[])
				this.Append((Int16[]) a_oLhs, (Int16[]) a_oRhs);
			// char[]
			else if (a_oLhs is Char[])
				this.Append((Char[]) a_oLhs, (Char[]) a_oRhs);
			// byte[]
			else if (a_oLhs is Byte[])
				this.Append((Byte[]) a_oLhs, (Byte[]) a_oRhs);
			// double[]
			else if (a_oLhs is Double[])
				this.Append((Double[]) a_oLhs, (Double[]) a_oRhs);
			// float[]
			else if (a_oLhs is Single[])
				this.Append((Single[]) a_oLhs, (Single[]) a_oRhs);
			// bool[]
			else if (a_oLhs is Boolean[])
				this.Append((Boolean[]) a_oLhs, (Boolean[]) a_oRhs);
			// object[]
			else if (a_oLhs is Object[])
				this.Append((Object[]) a_oLhs, (Object[]) a_oRhs);
			// any other array, including value-type and multidimensional arrays
			else
				this.AppendArray((Array) a_oLhs, (Array) a_oRhs);

			return this;
		}


		/// <summary>
		/// Porównuje dwa arraye.
		/// </summary>
		public EqualsBuilder<T> Append<TElement>(IList<TElement> a_arrLhs, IList<TElement> a_arrRhs)
		{
			int length;

			if (!this.m_equals)
				//do not bother comparing
				return this;

			if (a_arrLhs == a_arrRhs)
				//there is only one instance of null, so if the two are both null they must be the same instance
				//!!ReferenceEquality
				return this;

			if (a_arrLhs == null || a_arrRhs == null)
			{
				//one is null, one is not
				this.m_equals = false;
				return this;
			}

			// Lists of different length are unequal without looking at any element.
			if(a_arrLhs.Count != a_arrRhs.Count)
			{
				this.m_equals = false;
				return this;
			}

			// The loop stops at the first unequal element, and the result stays false from then
			// on.
			for (length = 0; (length < a_arrLhs.Count) && this.m_equals; length++)
			{
				this.Append(a_arrLhs[length], a_arrRhs[length]);
			}

			return this;
		}

		/// <summary>
		/// Compares two arrays of the same type element by element, dimension sizes first.
		/// </summary>
		private void AppendArray(Array a_arrLhs, Array a_arrRhs)
		{
			for (int dim = 0; dim < a_arrLhs.Rank && this.m_equals; dim++)
			{
				if (a_arrLhs.GetLength(dim) != a_arrRhs.GetLength(dim))
					this.m_equals = false;
			}
			System.Collections.IEnumerator rhs = a_arrRhs.GetEnumerator();
			foreach (object lhs in a_arrLhs)
			{
				if (!this.m_equals || !rhs.MoveNext())
					break;
				this.Append(lhs, rhs.Current);
			}
		}

		#endregion
	}
}
