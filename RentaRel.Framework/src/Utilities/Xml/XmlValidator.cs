using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using RentaRel.Framework.Log;

namespace RentaRel.Framework.Utilities.Xml
{
	/// <summary>
	/// Klasa do walidacji xmlów
	/// </summary>
	public static class XMLValidator
	{
		#region Public operations

		/// <summary>
		/// Sprawdza sktładnię xml-a.
		/// </summary>
		/// <param name="a_fileName">Ścieżka do pliku xml-a.</param>
		/// <returns>Zwrócony komunikat o błędach w xmlu.</returns>
		public static string Validate(string a_fileName)
		{
			// An empty result means no error was found; otherwise it holds the message of the
			// first exception.
			string result = string.Empty;
			using(XmlTextReader doc = new XmlTextReader(a_fileName))
			{
				// A null resolver keeps the reader from loading external DTDs or entities.
				doc.XmlResolver = null;
				try
				{
					// No schema is given, so in practice only well-formedness errors are raised.
					XMLValidator.ValidateXML(doc, null);
				}
				catch(Exception e)
				{
					result = e.Message;
				}
			}

			return result;
		}


		/// <summary>
		/// Sprawdza czy dany plik xml zgadza się ze schemą (xsd).
		/// </summary>
		/// <param name="a_fileName">Nazwa pliku xml.</param>
		/// <param name="a_schemaFileName">Nazwa pliku schemy xml (xsd).</param>
		public static void ValidateXML(string a_fileName, string a_schemaFileName)
		{
			using(XmlTextReader doc = new XmlTextReader(a_fileName))
			{
				doc.XmlResolver = null;
				XMLValidator.ValidateXML(doc, a_schemaFileName);
			}
		}


		/// <summary>
		/// Sprawdza czy dany xmlDocument zgadza się ze schemą (xsd).
		/// </summary>
		/// <param name="a_document">Xml document.</param>
		/// <param name="a_schemaFileName">Nazwa pliku schemy xml (xsd).</param>
		public static void ValidateXML(XmlDocument a_document, string a_schemaFileName)
		{
			if(a_document == null)
				throw new ArgumentNullException("a_document");
			// The document is saved and read back as text so it goes through the same reader path.
			// GetBuffer returns the whole internal buffer, which can be longer than the data,
			// hence the Length bound.
			MemoryStream memStream = new MemoryStream();
			a_document.Save(memStream);
			using(XmlTextReader reader = new XmlTextReader(Encoding.UTF8.GetString(memStream.GetBuffer(), 0, (int)memStream.Length), XmlNodeType.Document, null))
			{
				reader.XmlResolver = null;
				XMLValidator.ValidateXML(reader, a_schemaFileName);
			}
		}


		/// <summary>
		/// Sprawdza czy dany reader w xmlem zgadza się ze schemą (xsd).
		/// </summary>
		/// <param name="a_reader">Xml reader.</param>
		/// <param name="a_schemaFileName">Nazwa pliku schemy xml (xsd).</param>
		public static void ValidateXML(XmlReader a_reader, string a_schemaFileName)
		{
			if(a_reader == null)
				throw new ArgumentNullException("a_reader");

			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;

			// Without a schema file no schema is added and the schema-info check below is skipped.
			if(a_schemaFileName != null)
			{
				using(XmlTextReader xr = new XmlTextReader(a_schemaFileName))
				{
					xr.XmlResolver = null;
					XmlSchema schema = XmlSchema.Read(xr, null);
					settings.Schemas.Add(schema);
				}
			}

			using(XmlReader reader = XmlReader.Create(a_reader,settings))
			{
				// Moving to the root element first lets the schema check run before the body is
				// read.
				reader.MoveToContent();
				if(a_schemaFileName != null && (reader.SchemaInfo == null || reader.SchemaInfo.SchemaElement == null))
					throw new XmlSchemaException("Brak definicji schemy xml.");

				// Reading to the end is what drives validation; with no ValidationEventHandler
				// set, the first schema error is thrown as an exception.
				while(reader.Read())
				{ }
			}
		}


		/// <summary>
		/// Sprawdza czy dany string w xmlem zgadza się ze schemą (xsd).
		/// </summary>
		/// <param name="a_xml">Xml w postaci stringa.</param>
		/// <param name="a_schemaFileName">Nazwa pliku schemy xml (xsd).</param>
		public static void ValidateStringXML(string a_xml, string a_schemaFileName)
		{
			// a_xml is the XML text itself, not a file path.
			using(XmlTextReader reader = new XmlTextReader(a_xml, XmlNodeType.Document, null))
			{
				reader.XmlResolver = null;
				XMLValidator.ValidateXML(reader, a_schemaFileName);
			}
		}


		/// <summary>
		/// Sprawdza czy dany plik Xml zgadza się ze schemą (xsd).
		/// </summary>
		/// <param name="a_xml">Xml w postaci stream.</param>
		/// <param name="a_schema">Plik schemy xml (xsd).</param>
		public static string ValidateXML(Stream a_xml, Stream a_schema)
		{
			if(a_xml != null)
			{
				// Both streams are rewound before reading, so they must be seekable and may be
				// passed straight after being written.
				a_xml.Position = 0;
				string result = string.Empty;

				XmlReaderSettings settings = new XmlReaderSettings();
				settings.ValidationType = ValidationType.Schema;

				if(a_schema != null)
				{
					a_schema.Position = 0;
					XmlSchema schema = XmlSchema.Read(a_schema, null);
					settings.Schemas.Add(schema);
				}

				using(XmlReader reader = XmlReader.Create(a_xml, settings))
				{
					reader.MoveToContent();
					if(a_schema != null && (reader.SchemaInfo == null || reader.SchemaInfo.SchemaElement == null))
						throw new XmlSchemaException("Brak definicji schemy xml.");
					try
					{
						while(reader.Read())
						{ }
					}
					catch(XmlException ex)
					{
						result = ex.Message;
					}
					catch(XmlSchemaException ex)
					{
						result = ex.Message;
					}
					
				}

				return result;
			}
			else
				return string.Empty;
		}


		#endregion
	}
}
