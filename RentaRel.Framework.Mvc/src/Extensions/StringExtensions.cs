/*
 * String helpers for cutting characters off the end of a string and for substituting a default for
 * null or empty text.
 */
using System;

namespace RentaRel.Framework.Mvc.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// length must be zero or negative and counts the characters to drop: abcdef with -2 gives
        /// abcd, while -7 throws.
        /// </summary>
        public static string SubstringFromEnd(this string text, int length)
        {
            if (text == null) throw new ArgumentNullException("text");
            if (length > 0) throw new ArgumentOutOfRangeException("length");
            if (length == 0) return text;
            if (-length > text.Length) throw new ArgumentOutOfRangeException("length");
            return text.Substring(0, text.Length + length);
        }

        public static string IfNullOrEmpty(this string text, string defaultValue) {
            return String.IsNullOrEmpty(text) ? defaultValue : text;
        }
    }
}
