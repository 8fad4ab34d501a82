/*
 * Converts objects to and from XML text. Serialize writes indented XML through
 * XmlSerializers.NetCompliant.SerializeWithType. Deserialize resolves the runtime type from the
 * root element's "type" attribute and casts the result to T. IsXml is a quick shape test on text.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using RentaRel.Framework.Serialization;

namespace RentaRel.archITekt.Sdo.Core.Data
{
	public static class Xml
	{
		const RegexOptions RegexOptions = System.Text.RegularExpressions.RegexOptions.ExplicitCapture |
		                                  System.Text.RegularExpressions.RegexOptions.Compiled |
		                                  System.Text.RegularExpressions.RegexOptions.Singleline |
		                                  System.Text.RegularExpressions.RegexOptions.CultureInvariant;

		/// <summary>
		/// Matches when the text, after leading whitespace, starts with "&lt;?xml" or "&lt;" plus a
		/// word character and ends in "&gt;" plus optional whitespace. Singleline lets ".*" span
		/// newlines. "  &lt;a/&gt;\n" matches, but "x&lt;a&gt;" does not.
		/// </summary>
		static readonly Regex XmlRegex = new Regex(@"^\s*(<\?xml|<\w).*>\s*$", RegexOptions);
		public static bool IsXml(string content)
		{
			return !string.IsNullOrEmpty(content) && XmlRegex.IsMatch(content);
		}

		public static T Deserialize<T>(this string content) where T : class
		{
			// Null or empty text gives null, which is the reverse of Serialize turning null into
			// an empty string.
			if (string.IsNullOrEmpty(content))
				return default(T);

			using (var reader = new StringReader(content))
				return Deserialize<T>(reader);
		}

		static T Deserialize<T>(TextReader reader) where T : class
		{
			var settings = new XmlReaderSettings
			{
				IgnoreWhitespace = true,
				IgnoreProcessingInstructions = true,
				IgnoreComments = true,
				CheckCharacters = false
			};
			using (var xmlReader = System.Xml.XmlReader.Create(reader, settings))
			{
				// Moves to the root element so its "type" attribute can be read. That type, not T,
				// chooses what gets deserialized, and T is used only for the cast.
				xmlReader.MoveToContent();
				var type = XmlSerializersConfiguration.GetType(xmlReader.GetAttribute("type"));
				return (T)XmlSerializers.NetCompliant.Deserialize(xmlReader, type);		
			}
		}

		public static string Serialize(object value)
		{
			if (value == null)
				return string.Empty;

			using (var writer = new StringWriter())
			{
				WriteObject(writer, value);
				return writer.ToString();
			}
		}

		static void WriteObject(TextWriter writer, object value)
		{
			var settings = new XmlWriterSettings
			{
				Indent = true,
				IndentChars = "\t"
			};

			using (var xmlWriter = System.Xml.XmlWriter.Create(writer, settings))
			{		
				XmlSerializers.NetCompliant.SerializeWithType(value, xmlWriter);
			}
		}
	}
}
