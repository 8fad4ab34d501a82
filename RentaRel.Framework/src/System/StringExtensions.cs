/*
 * String helpers for identifier casing, line splitting, formatting shorthands, URL checks, type
 * conversion, hashing, and parsing into the three XML models. The methods are independent except
 * that ToPascalCase runs RemoveDiacritics first. The static regexes are built once and shared by
 * every call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace System
{
    public static class StringExtensions
    {
        private static readonly Encoding Sm_cyrylicEncoding = Encoding.GetEncoding("Cyrillic");
        private static readonly Regex Sm_invalidCharsRgx = new Regex("[^_a-zA-Z0-9]");
        /// <summary>
        /// Matches the empty position just after each whitespace character, so a replace inserts an
        /// underscore there instead of replacing the space.
        /// </summary>
        private static readonly Regex Sm_whiteSpace = new Regex(@"(?<=\s)");
        private static readonly Regex Sm_startsWithLowerCaseChar = new Regex("^[a-z]");
        private static readonly Regex Sm_firstCharFollowedByUpperCasesOnly = new Regex(@"(?<=[A-Z])[A-Z0-9]+$");
        private static readonly Regex Sm_lowerCaseNextToNumber = new Regex("(?<=[0-9])[a-z]");
        private static readonly Regex Sm_upperCaseInside = new Regex(@"(?<=[A-Z])[A-Z]+?((?=[A-Z][a-z])|(?=[0-9]))");

        


        public static string ToPascalCase(this string a_text)
        {
            // An underscore is inserted after each whitespace character, then every character that
            // is not a letter, digit or underscore is removed, and the text is split on
            // underscores. Each word is then capitalised, an all-caps tail is lowered, a letter
            // after a digit is raised, and an inner run of capitals is lowered. So "hello world"
            // gives HelloWorld, "ABC" gives Abc, "abc2def" gives Abc2Def and "XMLParser" gives
            // XmlParser.
            return string.Concat(Sm_invalidCharsRgx.Replace(Sm_whiteSpace.Replace(a_text.RemoveDiacritics(), "_"), string.Empty)
                .Split(new[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(w => Sm_startsWithLowerCaseChar.Replace(w, m => m.Value.ToUpper()))
                .Select(w => Sm_firstCharFollowedByUpperCasesOnly.Replace(w, m => m.Value.ToLower()))
                .Select(w => Sm_lowerCaseNextToNumber.Replace(w, m => m.Value.ToUpper()))
                .Select(w => Sm_upperCaseInside.Replace(w, m => m.Value.ToLower())));
        }

        public static string RemoveDiacritics(this string a_text)
        {
            // Encodes with the Cyrillic code page and decodes the bytes as ASCII, where any byte
            // above 127 becomes a question mark; ToPascalCase later strips those.
            return Encoding.ASCII.GetString(Sm_cyrylicEncoding.GetBytes(a_text));
        }

        public static IEnumerable<string> SplitLines(this string a_text)
        {
            using (var reader = new StringReader(a_text))
            {
                string line;
                // Lines are produced lazily. An empty string yields no lines, and the reader is
                // disposed when enumeration ends or the enumerator is disposed.
                while ((line = reader.ReadLine()) != null)
                    yield return line;
            }
        }


        public static string PadWord(this string a_inputText)
        {
            // Null or empty input gives an empty string, and any other text gets one trailing
            // space.
            if (string.IsNullOrEmpty(a_inputText))
                return string.Empty;

            return a_inputText + " ";
        }

        public static string Format(this string a_format, object a_arg)
        {
            return string.Format(a_format, a_arg);
        }

        public static string Format(this string a_format, params object[] a_arrArgs)
        {
            return string.Format(a_format, a_arrArgs);
        }

        public static string Format(this string a_format, IFormatProvider a_provider, params object[] a_arrArgs)
        {
            // The provider goes first in string.Format, unlike this method's parameter order.
            return string.Format(a_provider, a_format, a_arrArgs);
        }

        /// <summary>
        /// Check that a_text is a valid url.
        /// </summary>
        public static bool IsValidUrl(this string a_text)
        {
            // This is anchored, so the whole text must be a URL: a port, path, query or fragment
            // may follow the host, but no whitespace.
            var expression = new Regex(@"^http(s)?://([\w-]+\.)+[\w-]+(:\d+)?([/?#]\S*)?$");
            return expression.IsMatch(a_text);
        }

        /// <summary>
        /// Converts this string into another type.
        /// </summary>
        /// <typeparam name="T">The target type.</typeparam>
        /// <param name="a_value">The a_value.</param>
        /// <returns>T</returns>
        public static T Parse<T>(this string a_value)
        {
            var result = default(T);
            // Null or empty input returns default(T), such as 0 for int or null for a class. Other
            // text goes through the type's TypeConverter, which throws when it cannot read the
            // text.
            if (!string.IsNullOrEmpty(a_value))
            {
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                result = (T)converter.ConvertFrom(a_value);
            }
            return result;
        }

        /// <summary>
        /// Calculate the SHA1 hash of the string.
        /// </summary>
        /// <param name="a_valueToHash">String to hash.</param>
        /// <returns>The SHA1 hash of the string as a string.</returns>
        public static string GetSHA1Hash(this string a_valueToHash)
        {
            // Unlike GetSHA256Hash, this throws on empty input, and it returns the hash of the
            // UTF-8 bytes as 28 Base64 characters.
            if (string.IsNullOrEmpty(a_valueToHash))
                throw new ArgumentNullException(nameof(a_valueToHash), "An empty string value cannot be hashed.");

            var data = Encoding.UTF8.GetBytes(a_valueToHash);

            using (var sha1 = new SHA1CryptoServiceProvider())
                return Convert.ToBase64String(sha1.ComputeHash(data));
        }

        /// <summary>
        /// Calculate the SHA256 hash of the string.
        /// </summary>
        /// <param name="a_valueToHash">String to hash.</param>
        /// <returns>The SHA256 hash of the string as a string.  If input is null or empty an empty string is returned.</returns>
        public static string GetSHA256Hash(this string a_valueToHash)
        {
            if (string.IsNullOrEmpty(a_valueToHash))
                return string.Empty;

            using (var sha = new SHA256Managed())
            {
                var data = Encoding.UTF8.GetBytes(a_valueToHash);
                var hash = sha.ComputeHash(data);
                // BitConverter gives uppercase hex pairs joined by dashes; removing the dashes
                // leaves 64 hex characters.
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        public static XPathNavigator ToXPath(this string a_value)
        {
            // DTDs are parsed, and the null resolver means no external DTD or entity is fetched.
            using (var textReader = new StringReader(a_value))
            using (var xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }))
            {
                // XPathDocument reads the whole input here, so the returned navigator stays usable
                // after both readers are disposed.
                var xPathDoc = new XPathDocument(xmlReader);
                return xPathDoc.CreateNavigator();
            }
        }

        public static XDocument ToXDocument(this string a_value)
        {
            // LoadOptions.None keeps neither insignificant whitespace nor line information.
            return ToXDocument(a_value, LoadOptions.None);
        }

        public static XDocument ToXDocument(this string a_value, LoadOptions a_loadOptions)
        {
            return XDocument.Parse(a_value, a_loadOptions);
        }

        public static XmlDocument ToXmlDocument(this string a_value)
        {
            // The resolver is cleared before loading, so LoadXml resolves no external resources.
            var xdoc = new XmlDocument { XmlResolver = null };
            xdoc.LoadXml(a_value);
            return xdoc;
        }
    }
}
