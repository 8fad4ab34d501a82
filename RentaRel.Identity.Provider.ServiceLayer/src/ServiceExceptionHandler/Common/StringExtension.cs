/*
 * Adds a substring test with a chosen comparison. An empty value always matches, because IndexOf
 * returns 0 for it.
 */
using System;

namespace ServiceExceptionHandler.Common
{
    public static class StringExtension
    {
        public static bool Contains(this string source, string value, StringComparison comparisionType)
        {
            return (source.IndexOf(value, comparisionType) >= 0);
        }
    }
}
