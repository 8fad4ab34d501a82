using System;

namespace RentaRel.Framework.Collections
{
    /// <summary>
    /// Finds the single changed run between two arrays by trimming the common head and tail, and
    /// splices a replacement run back in. Elements are compared with Equals, so a null element in
    /// the second array throws.
    /// </summary>
    public static class SimpleArrayDiff
    {
        /// <summary>
        /// The result always takes the element type of the array passed here, even when the data is
        /// copied from the other array.
        /// </summary>
        private static Array CreateArray(int a_count, Array a_array)
        {
            return Array.CreateInstance(a_array.GetType().GetElementType(), a_count);
        }

        /// <summary>
        /// Get the diff between two arrays (a_arrNew has all the extra items)
        /// </summary>
        /// <param name="a_arr1">Array of items 1</param>
        /// <param name="a_arr2">Array of items 2</param>
        /// <param name="a_arrOrg">The items in array 1 where the difference starts.</param>
        /// <param name="a_arrNew">The items in array 2 where the difference starts.</param>
        /// <returns>The index into the arrays that the differences start at.</returns>
        public static int GetDiff(Array a_arr1, Array a_arr2, out Array a_arrOrg, out Array a_arrNew)
        {
            // snip off sections at the beginning of both arrays that are the same
            int index = 0;

            // The common prefix can be no longer than the shorter array.
            while (index < Math.Min(a_arr1.Length, a_arr2.Length))
            {
                if (!a_arr2.GetValue(index).Equals(a_arr1.GetValue(index))) 
                    break;
                index++;
            }

            // if we've exhausted one of the lists, handle that case now - this needs to get handled differently
            // because the tail end snip is not right in that case (which won't break it, it just won't work in
            // all the cases we need it to)
            if (index == a_arr1.Length)
            {
                // Both arrays were fully matched, so they are equal. Both outputs then share one
                // empty array.
                if (a_arr1.Length == a_arr2.Length)
                {
                    a_arrOrg = CreateArray(0, a_arr1);
                    a_arrNew = a_arrOrg;
                    // The -1 means there is no difference, not an index, so callers must check for
                    // it before using it as a start index.
                    return -1;  // all the same, no differences
                }

                a_arrOrg = CreateArray(0, a_arr1);

                // Array 1 is a prefix of array 2, so the difference is only the items appended to
                // array 2. For example, [a,b] against [a,b,c,d] returns 2 and a_arrNew holds
                // [c,d].
                a_arrNew = CreateArray(a_arr2.Length - index, a_arr1);
                Array.Copy(a_arr2, index, a_arrNew, 0, a_arr2.Length - index);

                return index;
            } 
            
            // Array 2 is a prefix of array 1, so the difference is only the items removed from the
            // tail of array 1.
            if (index == a_arr2.Length)
            {
                a_arrNew = CreateArray(0, a_arr1);

                a_arrOrg = CreateArray(a_arr1.Length -  index, a_arr1);
                Array.Copy(a_arr1, index, a_arrOrg, 0, a_arr1.Length - index);

                return index;
            }
            else
            {
                // The tail trim is bounded by what is left after the prefix, so the prefix and
                // suffix never overlap. For example, [a,b,a] against [a,a] gives prefix 1, and the
                // suffix is capped at 1, so a_arrOrg is [b] and a_arrNew is empty.
                int index2 = 0;
                // snip off sections at the end of the arrays that are the same
                while (index2 < Math.Min(a_arr1.Length - index, a_arr2.Length - index))
                {
                    // Both arrays are indexed from their own end, so equal tails line up even when
                    // the lengths differ.
                    if (!a_arr2.GetValue(a_arr2.Length - index2 - 1).Equals(a_arr1.GetValue(a_arr1.Length - index2 - 1)))
                        break;
                    index2++;
                }

                // create the output arrays
                a_arrOrg = CreateArray(a_arr1.Length - index2 - index, a_arr1);
                // For example, [a,x,y,d] against [a,z,d] gives index 1 and index2 1, so a_arrOrg
                // is [x,y] and a_arrNew is [z].
                a_arrNew = CreateArray(a_arr2.Length - index2 - index, a_arr1);

                // copy from the arrays the data that is different
                Array.Copy(a_arr1, index, a_arrOrg, 0, a_arrOrg.Length);
                Array.Copy(a_arr2, index, a_arrNew, 0, a_arrNew.Length);

                return index;
            }
        }

        /// <summary>
        /// Applies changes to one array using the lines of another.
        /// a_arrToChange - the array of lines that you need to change based on the original lines
        /// a_startIndex  - is the index the changes starts at in the a_arrToChange array
        /// a_orgLineCount- is the number of lines that the changes spans across
        /// a_newValues   - is the set of values that you need to swap in the insert position
        /// </summary>
        public static Array ApplyChanges(Array a_arrToChange, int a_startIndex, int a_orgLineCount, Array a_newValues)
        {
            // create the output array
            Array arrReturn = CreateArray(a_arrToChange.Length - a_orgLineCount + a_newValues.Length, a_arrToChange);

            // copy the base array
            Array.Copy(a_arrToChange, arrReturn, a_startIndex);

            // copy the changes
            Array.Copy(a_newValues, 0, arrReturn, a_startIndex, a_newValues.Length);

            // copy the trailing end of the base array
            Array.Copy(a_arrToChange, a_startIndex + a_orgLineCount, arrReturn, a_startIndex + a_newValues.Length, Math.Max(0, a_arrToChange.Length - a_orgLineCount - a_startIndex));

            // The result length is Length - a_orgLineCount + a_newValues.Length. Passing GetDiff's
            // index, a_arrOrg.Length and a_arrNew as the arguments turns array 1 into array 2. A
            // start index of -1 makes Array.Copy throw.
            return arrReturn;
        }

    }
}
