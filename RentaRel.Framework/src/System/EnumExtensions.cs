/*
 * Turns enum values into display text by looking up each member name through EnumTypeConverter,
 * splitting combined flag values into their names first.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.ComponentModel.TypeConverters;

namespace System
{
    public static class EnumExtensions
    {
        public static IEnumerable<KeyValuePair<TEnumType, string>> GetDescriptions<TEnumType>()
        {
            foreach (TEnumType val in Enum.GetValues(typeof(TEnumType)))
            {
                yield return new KeyValuePair<TEnumType, string>(val, EnumTypeConverter.GetEnumDescription(typeof(TEnumType), val.ToString()));
            }
        }

        public static string GetDescription(this Enum a_value)
        {
            // A combined flags value prints as comma-separated names, so A|B gives "A, B". That
            // yields two descriptions joined with ", ", while a single name uses the value
            // overload directly.
            string[] arrValues = a_value.ToString().Split(new[] {','});
            if (arrValues.Length == 1)
                return EnumTypeConverter.GetEnumDescription(a_value);

            Type t = a_value.GetType();

            var sb = new System.Text.StringBuilder();
            int i = 0;
            for (; i < arrValues.Length - 1; i++)
            {
                sb.AppendFormat("{0}, ", EnumTypeConverter.GetEnumDescription(t, arrValues[i].Trim()));
            }
            sb.Append(EnumTypeConverter.GetEnumDescription(t, arrValues[i].Trim()));
            return sb.ToString();
        }

        public static string[] ToStringsArray(this Enum a_this)
        {
            // Returns only the trimmed member names, so A|B gives A and B.
            return a_this.ToString().Split(new char[] { ',' }).Select(t => t.Trim()).ToArray();
        }
    }
}
