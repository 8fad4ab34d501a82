/*
 * Lets XmlSerializer store a string as a CDATA section inside a child Data element, so markup
 * characters in it need no escaping.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
	public sealed class CDataNode : IXmlSerializable
	{
		public string Data { get; set; }

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			int depth = reader.Depth;
			if (reader.ReadToDescendant("Data"))
				Data = reader.ReadElementContentAsString().Trim();
			// Skips whatever is left below the starting element, then consumes its end tag. Read
			// values are trimmed.
			while (reader.Depth > depth)
				reader.Skip();
			reader.Read();
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Data");
			writer.WriteCData(Data);
			writer.WriteEndElement();
		}
	}
}
