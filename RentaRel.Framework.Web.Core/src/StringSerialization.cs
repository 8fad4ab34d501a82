/*
 * Converts values to and from compact strings, and joins or splits lists of those strings with a
 * vertical-tab separator. Serialize and Deserialize form a pair: booleans travel as "1" or "0",
 * ints as uppercase hex, and enums as their integer value, and Deserialize parses each of these
 * forms back. The file also does raw Deflate compression and one-byte-per-character conversion
 * between strings and byte arrays.
 */
namespace RentaRel.Framework.Web.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;

    public static class StringSerialization
    {
        /// <summary>
        /// Public, mutable and static; changing it affects every later join and split, so text
        /// joined before a change no longer splits the same way.
        /// </summary>
        public static string Seperator = '\v'.ToString();

        public static string[] SerializationSplit(this string @string)
        {
            // A null string gives null. StringSplitOptions.None keeps empty entries, so "a\v\vb"
            // yields three items with an empty middle one.
            return @string?.Split(new[] { Seperator }, StringSplitOptions.None);
        }

        public static string SerializationJoin(this ICollection<string> collection)
        {
            return string.Join(Seperator, collection);
        }
        public static string SerializationJoin(this ICollection<object> collection)
        {
            return string.Join(Seperator, collection);
        }


        public static string Serialize<T>(this T value)
        {
            var type = typeof(T);

            if (value is bool)
            {
                return (bool)(object)value ? "1" : "0";
            }

            if (value is int)
            {
                // Hex with no prefix: 255 becomes "FF" and -1 becomes "FFFFFFFF". Deserialize<int>
                // reads these back with AllowHexSpecifier.
                return ((int)(object)value).ToString("X");
            }

            if (type.IsEnum && value is IConvertible)
            {
                // Writes the enum's underlying integer as decimal text, which Enum.Parse in
                // Deserialize accepts.
                return Convert.ToInt32(Enum.Parse(type, value.ToString())).ToString();
            }

            return value == null ? string.Empty : value.ToString();
        }

        public static T Deserialize<T>(this string value)
        {
            var type = typeof(T);

            if (type == typeof(bool))
            {
                return (T)(object)(value == "1" ? true : false);
            }

            if (type == typeof(int))
            {
                // Hex parsing is tried first, so "10" yields 16. Text that fails as hex, such as
                // "-5", falls through to int.Parse under the current culture, which throws on
                // invalid input. Null or empty text gives 0.
                return string.IsNullOrEmpty(value) ? (T)(object)0 : int.TryParse(value, NumberStyles.AllowHexSpecifier, NumberFormatInfo.InvariantInfo, out var vInt) ? (T)(object)vInt : (T)(object)int.Parse(value);
            }

            if (type == typeof(long))
            {
                return string.IsNullOrEmpty(value) ? (T)(object)0L : long.TryParse(value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out var vLong) ? (T)(object)vLong : (T)(object)long.Parse(value);
            }
            if (type == typeof(float))
            {
                return string.IsNullOrEmpty(value) ? (T)(object)0f : float.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var vFloat) ? (T)(object)vFloat : (T)(object)float.Parse(value);
            }
            if (type == typeof(double))
            {
                return string.IsNullOrEmpty(value) ? (T)(object)0d : double.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var vDouble) ? (T)(object)vDouble : (T)(object)double.Parse(value);
            }

            if (type == typeof(string))
            {
                // Null text becomes an empty string, never null.
                return (T)(object)(value ?? string.Empty);
            }

            // Nullable Guid is checked before Guid. Null or empty text gives null, and any other
            // text must be a valid Guid or Guid.Parse throws.
            if (type == typeof(Guid?))
            {
                return (T)(string.IsNullOrEmpty(value) ? null : (object)Guid.Parse(value));
            }

            if (type == typeof(Guid))
            {
                return (T)(string.IsNullOrEmpty(value) ? (object)Guid.Empty : Guid.Parse(value));
            }

            if (type.IsEnum)
            {
                // Accepts a member name or its numeric value, so output from Serialize
                // round-trips. Null or unknown names throw.
                return (T)Enum.Parse(type, value);
            }

            // Types not matched above, including DateTime and nullable ints, are not parsed and
            // yield their default value.
            return default(T);
        }

        public static byte[] Compress(byte[] dataToCompress)
        {
            if (dataToCompress != null)
            {
                using (var inputStream = new MemoryStream(dataToCompress))
                {
                    using (var outputStream = new MemoryStream())
                    {
                        // The Deflate stream must be disposed before outputStream is read, because
                        // disposing writes the final compressed block.
                        using (var compressionStream = new DeflateStream(outputStream, CompressionLevel.Fastest))
                        {
                            inputStream.CopyTo(compressionStream);
                        }

                        return outputStream.ToArray();
                    }
                }
            }

            return null;
        }

        public static byte[] Decompress(byte[] compressedData)
        {
            if (compressedData != null)
            {
                using (var outputStream = new MemoryStream())
                {
                    // Expects raw Deflate data with no zlib or gzip header, which is the form
                    // Compress produces.
                    using (var inputStream = new MemoryStream(compressedData))
                        using (var decompressStream = new DeflateStream(inputStream, CompressionMode.Decompress))
                        {
                            decompressStream.CopyTo(outputStream);
                        }

                    return outputStream.ToArray();
                }
            }

            return null;
        }

        public static byte[] ToBytes(string str)
        {
            // Keeps only the low byte of each char, so only characters up to U+00FF survive a
            // round trip through ToString.
            return str.ToCharArray().Select(x => (byte)x).ToArray();
        }

        /// <summary>
        /// Maps each byte to the char with the same code, reversing ToBytes.
        /// </summary>
        public static string ToString(byte[] bytes)
        {
            return new string(bytes.Select(x => (char)x).ToArray());
        }
    }
}
