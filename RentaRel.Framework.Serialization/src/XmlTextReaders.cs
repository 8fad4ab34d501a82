/*
 * Supplies XmlReader wrappers used by the serializers. XmlBufferedReader forwards every call to a
 * current reader that is normally the main input. Skip copies skipped elements into a buffer
 * instead of dropping them, and Return replays that buffer as a fragment reader before the main
 * input continues. When OptimizeXml is on, every input, whether main or replayed, is wrapped in
 * XmlExpadingEmptyElementsReader, which reports a self-closed element as a start element followed
 * by a synthesized end element, so callers can always expect an end tag. Control switches back to
 * the main reader in Read, Skip and MoveToContent once the buffer reader reaches EOF.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace RentaRel.Framework.Serialization {
	public sealed class XmlBufferedReader : XmlReader {
		readonly XmlReader m_mainReader;
		/// <summary>
		/// Replays buffered XML after Return; stays null until Return first finds something
		/// buffered.
		/// </summary>
		XmlReader m_bufferReader;
		/// <summary>
		/// Every forwarding member reads from this field, so switching it changes which input the
		/// caller sees.
		/// </summary>
		XmlReader m_currentReader;
		/// <summary>
		/// Outer XML of the elements passed over by Skip, waiting for Return.
		/// </summary>
		readonly StringBuilder m_buffer = new StringBuilder();

		public XmlBufferedReader(XmlReader a_xmlReader) {
			XmlReader xr = WrapReader(a_xmlReader);
			m_mainReader = xr;
			m_currentReader = xr;
		}

		private XmlReader WrapReader(XmlReader a_xmlReader) {
			// An already buffered reader is not wrapped again, which avoids a second empty-element
			// expansion.
			if (a_xmlReader is XmlBufferedReader) {
				return a_xmlReader;
			}
			// The mode is checked at wrap time, so changing OptimizeXml later does not affect a
			// reader that is already wrapped.
			if (XmlSerializersConfiguration.OptimizeXml) {
				return new XmlExpadingEmptyElementsReader(a_xmlReader);
			}
			return a_xmlReader;
		}

		public override string GetAttribute(string a_name) {
			return m_currentReader.GetAttribute(a_name);
		}

		public override string GetAttribute(string a_name, string a_namespaceUri) {
			return m_currentReader.GetAttribute(a_name, a_namespaceUri);
		}

		public override string GetAttribute(int a_i) {
			return m_currentReader.GetAttribute(a_i);
		}

		public override bool MoveToAttribute(string a_name) {
			return m_currentReader.MoveToAttribute(a_name);
		}

		public override bool MoveToAttribute(string a_name, string a_ns) {
			return m_currentReader.MoveToAttribute(a_name, a_ns);
		}

		public override bool MoveToFirstAttribute() {
			return m_currentReader.MoveToFirstAttribute();
		}

		public override bool MoveToNextAttribute() {
			return m_currentReader.MoveToNextAttribute();
		}

		public override bool MoveToElement() {
			return m_currentReader.MoveToElement();
		}

		public override bool ReadAttributeValue() {
			return m_currentReader.ReadAttributeValue();
		}

		public override void Skip() {
			// ReadOuterXml both captures the element and moves past it, so the skipped content is
			// kept for Return.
			string copied = m_currentReader.ReadOuterXml();
			m_buffer.Append(copied);

			if (m_currentReader.EOF) {
				m_currentReader = m_mainReader;
			}
		}

		public override bool Read() {
			// EOF is checked before and after reading so that a buffer reader that has run out
			// hands control back to the main input. The main reader's position does not change
			// while the buffer is being read.
			if (m_currentReader.EOF) {
				m_currentReader = m_mainReader;
			}
			bool result = m_currentReader.Read();
			if (m_currentReader.EOF) {
				m_currentReader = m_mainReader;
			}
			return result;
		}

		public override XmlNodeType MoveToContent() {
			if (m_currentReader.EOF) {
				m_currentReader = m_mainReader;
			}
			return m_currentReader.MoveToContent();
		}

		public override void Close() {
			if (m_bufferReader != null) {
				m_bufferReader.Close();
			}
			m_mainReader.Close();
		}

		public override string LookupNamespace(string prefix) {
			return m_currentReader.LookupNamespace(prefix);
		}

		public override void ResolveEntity() {
			throw new NotImplementedException("Entities are not supported");
		}

		public override XmlNodeType NodeType {
			get { return m_currentReader.NodeType; }
		}

		public override string LocalName {
			get { return m_currentReader.LocalName; }
		}

		public override string NamespaceURI {
			get { return m_currentReader.NamespaceURI; }
		}

		public override string Prefix {
			get { return m_currentReader.Prefix; }
		}

		public override bool HasValue {
			get { return m_currentReader.HasValue; }
		}

		public override string Value {
			get { return m_currentReader.Value; }

		}

		public override int Depth {
			get { return m_currentReader.Depth; }
		}

		public override string BaseURI {
			get { return m_currentReader.BaseURI; }
		}

		public override bool IsEmptyElement {
			get { return m_currentReader.IsEmptyElement; }
		}

		public override int AttributeCount {
			get { return m_currentReader.AttributeCount; }
		}

		public override bool EOF {
			get { return m_currentReader.EOF; }
		}

		public override ReadState ReadState {
			get { return m_currentReader.ReadState; }
		}

		/// <summary>
		/// Always the main reader's table, whichever reader is current.
		/// </summary>
		public override XmlNameTable NameTable {
			get { return m_mainReader.NameTable; }
		}

		/// <summary>
		/// Returns the buffered Skip output plus whatever the buffer reader has not yet read;
		/// reading that remainder advances the buffer reader to EOF.
		/// </summary>
		public string GetBufferedContent() {
			var bufferReaderContent = new StringBuilder();
			if (m_bufferReader != null) {
				while (!m_bufferReader.EOF) {
					bufferReaderContent.Append(m_bufferReader.ReadOuterXml());
				}
			}
			return m_buffer.ToString() + bufferReaderContent?.ToString();
		}

		/// <summary>
		/// Does nothing while the buffer is empty. Otherwise the unread rest of an earlier replay
		/// is appended after the new buffer, and the combined text becomes the current reader,
		/// positioned on its first content node. For example, after Skip over &lt;a/&gt; and
		/// &lt;b/&gt; and then Return, reads see a and then b; once that reader is at EOF, the main
		/// input resumes.
		/// </summary>
		public void Return() {
			if (m_buffer.Length <= 0) {
				return;
			}
			XmlReaderSettings settings = CopySettings(m_mainReader.Settings);
			// Fragment conformance lets the buffer hold several sibling elements with no single
			// root.
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			var buffer = new StringBuilder();
			if (m_bufferReader != null) {
				while (!m_bufferReader.EOF) {
					buffer.Append(m_bufferReader.ReadOuterXml());
				}
			}
			string xml = m_buffer.ToString() + buffer?.ToString();
			m_bufferReader = WrapReader(XmlReader.Create(new StringReader(xml), settings));
			m_bufferReader.MoveToContent();
			m_currentReader = m_bufferReader;
			m_buffer.Remove(0, m_buffer.Length);
		}

		/// <summary>
		/// Zwraca bieżący element (znacznik otwierający, atrybuty i zawartość) jako tekst xml z domkniętym
		/// znacznikiem; reader zostaje na znaczniku zamykającym elementu, którego nie konsumuje.
		/// </summary>
		public string ReadToEndElement() {
			// Depth and emptiness are taken before the attributes are walked. The loop stops at
			// the end element at that same depth, which the expanding reader also reports for
			// self-closed elements, and WriteNode advances the reader on each pass.
			MoveToContent();
			var result = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(result, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment })) {
				int depth = Depth;
				bool isEmpty = IsEmptyElement;
				writer.WriteStartElement(Prefix, LocalName, NamespaceURI);
				writer.WriteAttributes(this, true);
				if (!isEmpty) {
					Read();
					while (!(NodeType == XmlNodeType.EndElement && Depth == depth) && !EOF) {
						writer.WriteNode(this, true);
					}
				}
				writer.WriteFullEndElement();
			}
			return result.ToString();
		}

		internal XmlReaderSettings CopySettings() {
			return CopySettings(m_mainReader.Settings);
		}

		/// <summary>
		/// A null source yields default settings; otherwise the listed options, including the name
		/// table, are carried over.
		/// </summary>
		private static XmlReaderSettings CopySettings(XmlReaderSettings a_source) {
			var settings = new XmlReaderSettings();
			if (a_source != null) {
				settings.CheckCharacters = a_source.CheckCharacters;
				settings.CloseInput = a_source.CloseInput;
				settings.ConformanceLevel = a_source.ConformanceLevel;
				settings.IgnoreComments = a_source.IgnoreComments;
				settings.IgnoreProcessingInstructions = a_source.IgnoreProcessingInstructions;
				settings.IgnoreWhitespace = a_source.IgnoreWhitespace;
				settings.LineNumberOffset = a_source.LineNumberOffset;
				settings.LinePositionOffset = a_source.LinePositionOffset;
				settings.MaxCharactersFromEntities = a_source.MaxCharactersFromEntities;
				settings.MaxCharactersInDocument = a_source.MaxCharactersInDocument;
				settings.NameTable = a_source.NameTable;
				settings.DtdProcessing = a_source.DtdProcessing;
				settings.Schemas = a_source.Schemas;
				settings.ValidationFlags = a_source.ValidationFlags;
				settings.ValidationType = a_source.ValidationType;
			}
			return settings;
		}
	}

	/// <summary>
	/// Makes custom serializers able to read empty elements written as
	/// &lt;a ... /&gt;
	/// by reporting them as
	/// &lt;a ...&gt;&lt;/a&gt;
	/// </summary>
	public sealed class XmlExpadingEmptyElementsReader : XmlReader {
		readonly XmlReader m_reader;
		/// <summary>
		/// Set when the underlying reader sits on a self-closed element whose end has not been
		/// reported yet; the next Read reports that end instead of advancing.
		/// </summary>
		bool m_emptyElementOcurred;
		/// <summary>
		/// True while the synthesized end element is the current node; NodeType then reports
		/// EndElement.
		/// </summary>
		bool m_endElement;
		/// <summary>
		/// Remembers a synthesized end while the caller visits attributes, so that MoveToElement
		/// can restore it.
		/// </summary>
		bool m_wasEndElement;

		public XmlExpadingEmptyElementsReader(XmlReader mReader) {
			m_reader = mReader;
		}

		public override string GetAttribute(string name) {
			return m_reader.GetAttribute(name);
		}

		public override string GetAttribute(string name, string namespaceURI) {
			return m_reader.GetAttribute(name, namespaceURI);
		}

		public override string GetAttribute(int i) {
			return m_reader.GetAttribute(i);
		}

		public override bool MoveToAttribute(string name) {
			if (!m_wasEndElement) {
				m_wasEndElement = m_endElement;
			}
			m_endElement = false;
			return m_reader.MoveToAttribute(name);
		}

		public override bool MoveToAttribute(string name, string ns) {
			if (!m_wasEndElement) {
				m_wasEndElement = m_endElement;
			}
			m_endElement = false;
			return m_reader.MoveToAttribute(name, ns);
		}

		public override bool MoveToFirstAttribute() {
			if (!m_wasEndElement) {
				m_wasEndElement = m_endElement;
			}
			m_endElement = false;
			return m_reader.MoveToFirstAttribute();
		}

		public override bool MoveToNextAttribute() {
			if (!m_wasEndElement) {
				m_wasEndElement = m_endElement;
			}
			m_endElement = false;
			return m_reader.MoveToNextAttribute();
		}

		/// <summary>
		/// Restores a synthesized end saved by an attribute move. If the element is empty and its
		/// end is not the current node, the pending end is set again.
		/// </summary>
		public override bool MoveToElement() {
			bool result = m_reader.MoveToElement();
			m_endElement = m_endElement || m_wasEndElement;
			m_wasEndElement = false;
			if (m_reader.IsEmptyElement && !m_endElement) {
				m_emptyElementOcurred = true;
			}
			return result;
		}

		public override bool ReadAttributeValue() {
			return m_reader.ReadAttributeValue();
		}

		/// <summary>
		/// Trace for &lt;a x="1"/&gt;: the first Read lands on a and arms the pending end. The
		/// second returns true without moving, so NodeType is EndElement while LocalName and Depth
		/// are still those of a. The third Read advances the underlying reader.
		/// </summary>
		public override bool Read() {
			if (m_emptyElementOcurred) {
				m_emptyElementOcurred = false;
				m_wasEndElement = false;
				m_endElement = true;
				return true;
			}
			bool result = m_reader.Read();
			m_wasEndElement = false;
			m_endElement = false;
			if (m_reader.IsEmptyElement) {
				m_emptyElementOcurred = true;
			}
			return result;
		}

		public override void Close() {
			m_reader.Close();
		}

		public override string LookupNamespace(string prefix) {
			return m_reader.LookupNamespace(prefix);
		}

		public override void ResolveEntity() {
			m_reader.ResolveEntity();
		}

		public override XmlNodeType NodeType {
			get { return m_endElement ? XmlNodeType.EndElement : m_reader.NodeType; }
		}

		public override string LocalName {
			get { return m_reader.LocalName; }
		}

		public override string NamespaceURI {
			get { return m_reader.NamespaceURI; }
		}

		public override string Prefix {
			get { return m_reader.Prefix; }
		}

		public override bool HasValue {
			get { return m_reader.HasValue; }
		}

		public override string Value {
			get { return m_reader.Value; }
		}

		public override int Depth {
			get { return m_reader.Depth; }
		}

		public override string BaseURI {
			get { return m_reader.BaseURI; }
		}

		/// <summary>
		/// Always false, because every empty element is followed by a reported end element.
		/// </summary>
		public override bool IsEmptyElement {
			get { return false; }
		}

		public override int AttributeCount {
			get { return m_reader.AttributeCount; }
		}

		public override bool EOF {
			get { return m_reader.EOF; }
		}

		public override ReadState ReadState {
			get { return m_reader.ReadState; }
		}

		public override XmlNameTable NameTable {
			get { return m_reader.NameTable; }
		}
	}

}
