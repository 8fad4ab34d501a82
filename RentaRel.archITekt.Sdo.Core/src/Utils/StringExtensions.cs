/*
 * Helpers that trim a string's tail and turn text into a stream.
 */
using System;
using System.Text;
using System.IO;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
  public static class StringExtensions
  {
    /// <summary>
    /// ("abcdef", 2) gives "abcd"; a length at or above the string's length gives "".
    /// </summary>
    public static string SubstringFromEnd(this string input, int length)
    {
      return input.Substring(0, Math.Max(0, input.Length - length));
    }

    public static Stream CreateStream(this string text)
    {
      if (text == null)
      {
        throw new ArgumentException("Text can not be null");
      }

      return new MemoryStream(_UTF8NoBOM.GetBytes(text));
    }
    /// <summary>
    /// No byte order mark is written, and invalid surrogates throw instead of being replaced.
    /// </summary>
    private static readonly Encoding _UTF8NoBOM = new UTF8Encoding(false, true);
  }
}
