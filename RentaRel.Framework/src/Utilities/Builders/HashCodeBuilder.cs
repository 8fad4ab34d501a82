/*
 * Accumulates a hash code from a sequence of values: each Append multiplies the running total by
 * an odd constant and adds the value's hash, so order matters and calls can be chained. The
 * defaults are a start of 17 and a multiplier of 37, and overflow wraps in the default unchecked
 * context. Typed overloads fold primitives directly, Append(object) sends arrays to the enumerable
 * overload, and the ignore-order overload sorts element hashes first so that permutations hash
 * alike. HashCode can be read at any point.
 */
namespace RentaRel.Framework.Utilities.Builders
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class HashCodeBuilder
    {
        private readonly int m_constant;
        private int m_total;

        public int HashCode
        {
            get { return m_total; }
        }

        public HashCodeBuilder()
        {
            m_constant = 37;
            m_total = 17;
        }

        /// <summary>
        /// Both values must be odd, which also excludes zero; an odd multiplier is coprime with
        /// 2^32, so multiplying by it loses no bits.
        /// </summary>
        public HashCodeBuilder(int a_initialNonZeroOddNumber, int a_multiplierNonZeroOddNumber)
        {
            if (a_initialNonZeroOddNumber == 0)
                throw new ArgumentException("HashCodeBuilder requires a non zero initial value");
            if (a_initialNonZeroOddNumber%2 == 0)
                throw new ArgumentException("HashCodeBuilder requires an odd initial value");
            if (a_multiplierNonZeroOddNumber == 0)
                throw new ArgumentException("HashCodeBuilder requires a non zero multiplier");
            if (a_multiplierNonZeroOddNumber%2 == 0)
                throw new ArgumentException("HashCodeBuilder requires an odd multiplier");
            m_constant = a_multiplierNonZeroOddNumber;
            m_total = a_initialNonZeroOddNumber;
        }

        public HashCodeBuilder Append(bool a_value)
        {
            // True adds 0 and false adds 1; from 17 with multiplier 37, Append(true) gives 629 and
            // Append(false) gives 630.
            m_total = m_total*m_constant + (a_value ? 0 : 1);
            return this;
        }

        public HashCodeBuilder Append<T>(IEnumerable<T> a_arrArray, bool a_ignoreOrder)
        {
            if (a_arrArray == null)
            {
                // A null sequence only multiplies, the same step as appending a zero hash.
                m_total *= m_constant;
                return this;
            }

            if (!a_ignoreOrder)
                return Append(a_arrArray);

            // Sorting element hashes makes the result independent of order: {1,2} and {2,1} both
            // fold 1 then 2. A string element is itself enumerable, so its characters are sorted
            // too.
            List<int> arrHashCodes = a_arrArray.Select(element => GetHashCode(element)).ToList();
            arrHashCodes.Sort();

            foreach (int nHashCode in arrHashCodes)
            {
                m_total = m_total*m_constant + nHashCode;
            }

            return this;
        }

        /// <summary>
        /// An enumerable element becomes the fold, starting from 0, of its sorted element hashes,
        /// computed recursively; null gives 0.
        /// </summary>
        private int GetHashCode(object a_element)
        {
            var enumerableElement = a_element as IEnumerable;

            if (enumerableElement != null)
            {
                int totalHashCode = 0;

                List<int> arrHashCodes = new List<int>();

                foreach (object element in enumerableElement)
                {
                    arrHashCodes.Add(GetHashCode(element));
                }

                arrHashCodes.Sort();

                foreach (int nHashCode in arrHashCodes)
                {
                    totalHashCode = totalHashCode*m_constant + nHashCode;
                }

                return totalHashCode;
            }

            return a_element == null ? 0 : a_element.GetHashCode();
        }

        public HashCodeBuilder Append<T>(IEnumerable<T> a_arrArray)
        {
            if (a_arrArray == null)
            {
                m_total *= m_constant;
                return this;
            }

            // T is unconstrained, so each element goes through Append(object), which uses the
            // element's own GetHashCode or the array handling.
            foreach (T element in a_arrArray)
            {
                Append(element);
            }

            return this;
        }

        public HashCodeBuilder Append(byte a_value)
        {
            m_total = m_total*m_constant + a_value;
            return this;
        }

        public HashCodeBuilder Append(char a_value)
        {
            m_total = m_total*m_constant + a_value;
            return this;
        }

        public HashCodeBuilder Append(double a_value)
        {
            // Convert.ToInt64 rounds to nearest with ties to even, so 2.5 gives 2 and 2.4 matches
            // 2.0; NaN and out-of-range values fall back to double.GetHashCode.
            if (a_value >= long.MinValue && a_value < long.MaxValue)
                return Append(Convert.ToInt64(a_value));
            return Append(a_value.GetHashCode());
        }

        public HashCodeBuilder Append(float a_value)
        {
            // The same as the double overload but with the int range, with Convert.ToInt32
            // rounding to nearest.
            m_total = m_total*m_constant + ((double)a_value >= int.MinValue && (double)a_value < int.MaxValue ? Convert.ToInt32(a_value) : a_value.GetHashCode());
            return this;
        }

        public HashCodeBuilder Append(int a_value)
        {
            m_total = m_total*m_constant + a_value;
            return this;
        }

        public HashCodeBuilder Append(long a_value)
        {
            // Folds the high 32 bits into the low ones before truncating, so 1L<<32 contributes 1
            // rather than 0.
            m_total = m_total*m_constant + (int) (a_value^(a_value >> 32));
            return this;
        }

        public HashCodeBuilder Append(string a_str)
        {
            m_total = m_total * m_constant + (a_str == null ? 0 : a_str.GetHashCode());
            return this;
        }
        public HashCodeBuilder Append(object a_value)
        {

            if (a_value == null)
            {
                m_total *= m_constant;
            }
            else if(a_value is Array)
            {
                // Typed arrays are sent to the generic enumerable overload so their elements are
                // hashed one by one, not by the array's reference-based hash.
                if(a_value is long[] longArray)
                {
                    return Append(longArray);
                }

                if (a_value is int[] intArray)
                {
                    return Append(intArray);
                }

                if (a_value is short[] shortArray)
                {
                    return Append(shortArray);
                }

                if (a_value is char[] charArray)
                {
                    return Append(charArray);
                }

                if (a_value is byte[] byteArray)
                {
                    return Append(byteArray);
                }

                if (a_value is double[] doubleArray)
                {
                    return Append(doubleArray);
                }

                if (a_value is float[] floatArray)
                {
                    return Append(floatArray);
                }

                if (a_value is bool[] boolArray)
                {
                    return Append(boolArray);
                }

                if (a_value is object[] objectArray) // the rest are undifferentiable so call to object version
                {
                    return Append(objectArray);
                }
                else
                {
                    // Arrays matching none of the types above, such as multidimensional arrays,
                    // use the array's own GetHashCode.
                    m_total = m_total * m_constant + a_value.GetHashCode();
                }
            }
            else
                m_total = m_total * m_constant + a_value.GetHashCode();

            return this;
        }

        public HashCodeBuilder Append(short a_value)
        {
            m_total = m_total*m_constant + a_value;
            return this;
        }

        /// <summary>
        /// Mixes in a hash computed elsewhere, for example by a base class, using the same step as
        /// Append(int).
        /// </summary>
        public HashCodeBuilder AppendBase(int a_baseHashCode)
        {
            m_total = m_total*m_constant + a_baseHashCode;
            return this;
        }
    }
}
