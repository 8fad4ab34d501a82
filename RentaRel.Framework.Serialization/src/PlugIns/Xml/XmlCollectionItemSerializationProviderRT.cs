using System;
using System.Reflection;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	/// <summary>
	/// PlugIn serializuje IEnumerable do obu funkcji z wykorzystaniem reefleksji
	/// </summary>
	public class XmlCollectionItemSerializationProviderRT : XmlSerializationProviderRT
	{
		/// <summary>
		/// Metoda serializuje IEnumerable/IEnumerable[T] do obu przestrzeni nazw za pomocą reefleksji
		/// </summary>
		/// <param name="a_ctx">Kontekst serializacji</param>
		public override void Serialize(SerializeContext a_ctx)
		{
			// The runtime type of the value is part of the cache key, so items of different
			// concrete types in one collection get separate element names; a null item is keyed
			// with a null type.
			var type = a_ctx.SerializedValue?.GetType();
			// The factory runs only on a cache miss, so exceptions from a missing ElementName are
			// thrown once per key until an entry is stored.
			var info = NamesCache.GetOrAdd(type, (MemberInfo)a_ctx.SerializedMember, a_ctx.AttributeProvider,
				() =>
				{
					string a_type;
					var arrayName = GetCollectionItemElementNameRT(a_ctx, out a_type);
					// Namespace is always null for collection items; the third field carries the
					// type name that is written out when no item attribute matched.
					return new XmlElementNamesCache.ElementNameInfo(arrayName, null, a_type);
				});
			SerializeInner(a_ctx, info.LocalName, info.NameSpace, info.Type);
		}

		/// <summary>
		/// Metoda deserializuje IEnumerable oraz IEnumerable[T] z obu przestrzeni nazw
		/// </summary>
		/// <param name="a_ctx">Kontekst deserializacji</param>
		public override void Deserialize(DeserializeContext a_ctx)
		{
			var reader = (XmlBufferedReader) a_ctx.Reader;
			// Consumes the collection's start element; each loop pass then reads one item element
			// until the closing tag is reached. A self-closed element holds no items.
			var isEmptyCollection = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (isEmptyCollection)
				return;
			while (reader.IsStartElement())
			{
				// The configuration flag is read on every item, so both formats must stay readable
				// for as long as either can be written.
				if (XmlSerializersConfiguration.OptimizeXml)
					DeserailizeNewWay(a_ctx, reader);
				else
					DeserailizeOldWay(a_ctx, reader);
				
			}
		}

		/// <summary>
		/// Nowy sposób
		/// </summary>
		/// <param name="a_ctx"></param>
		/// <param name="reader"></param>
		private static void DeserailizeNewWay(DeserializeContext a_ctx, XmlBufferedReader reader)
		{
			// The new format marks a null item by an isNull attribute, not by an empty element, so
			// an empty element here is still parsed as a value.
			var isNullAttr = XmlSerializersConfiguration.GetAttributeBuildInSerializer(reader, "isNull");
			if (isNullAttr == "true")
			{
				// In this format the reader reports an empty element with an end tag, which the
				// shared ReadEndElement below reads.
				reader.ReadStartElement();
				a_ctx.DataBag.Store(a_ctx.DeserializedMember.MemberInfoWrapper.Name, null);
			}
			else
			{
				var savedType = XmlSerializersConfiguration.GetAttributeBuildInSerializer(reader, "type");
				// Type resolution order: declared member type, then the saved type attribute, then
				// the array item attribute matching the element name.
				var elementType = GetCollectionItemElementType(a_ctx.DeserializedType, savedType, reader.Name, a_ctx.AttributeProvider);
				var parser = GetParser(elementType);
				object value;
				if (parser != null)
				{
					// Primitive items are read as text between their tags; complex items go back
					// through the framework, which reads the element itself.
					reader.ReadStartElement();
					value = parser(reader.ReadString());
				}
				else
				{
					// The name is captured before deserialization moves the reader, so trailing
					// unknown content can be skipped up to it.
					var name = reader.Name;
					value = a_ctx.Context.Deserialize(elementType, a_ctx.AttributeProvider);
					ReadTrailing(a_ctx, reader, name);
				}
				a_ctx.DataBag.Store(a_ctx.DeserializedMember.MemberInfoWrapper.Name, value);
			}
			reader.ReadEndElement();
		}

		/// <summary>
		/// Dotychczasowy sposób
		/// </summary>
		/// <param name="a_ctx"></param>
		/// <param name="reader"></param>
		private static void DeserailizeOldWay(DeserializeContext a_ctx, XmlBufferedReader reader)
		{
			// The old format treats any empty element as a null item, so an empty string item
			// cannot be told apart from null here.
			var isEmptyDataElement = reader.IsEmptyElement;
			if (isEmptyDataElement)
			{
				reader.ReadStartElement();
				a_ctx.DataBag.Store(a_ctx.DeserializedMember.MemberInfoWrapper.Name, null);
				return;
			}
			var savedType = XmlSerializersConfiguration.GetAttributeBuildInSerializer(reader, "type");
			var elementType = GetCollectionItemElementType(a_ctx.DeserializedType, savedType, reader.Name, a_ctx.AttributeProvider);
			var parser = GetParser(elementType);
			object value;
			if (parser != null)
			{
				reader.ReadStartElement();
				value = parser(reader.ReadString());
			}
			else
			{
				var name = reader.Name;
				value = a_ctx.Context.Deserialize(elementType, a_ctx.AttributeProvider);
				ReadTrailing(a_ctx, reader, name);
			}
			a_ctx.DataBag.Store(a_ctx.DeserializedMember.MemberInfoWrapper.Name, value);
			reader.ReadEndElement();

		}

		/// <summary>
		/// Metoda czyta do EndElement
		/// </summary>
		/// <param name="a_ctx"></param>
		/// <param name="a_reader"></param>
		/// <param name="a_childElementName"></param>
		private static void ReadTrailing(DeserializeContext a_ctx, XmlBufferedReader a_reader, string a_childElementName)
		{
			// Each unrecognised sibling node is stored whole as outer XML under one shared bag
			// key, one store per node, until the named element or an end tag is reached.
			while (a_reader.Name != a_childElementName && a_reader.NodeType != System.Xml.XmlNodeType.EndElement)
			{
				var content = a_reader.ReadOuterXml();
				a_ctx.DataBag.Store(DataBag.OnDeserializedCollectionName, content);
			}
		}

		/// <summary>
		/// Metoda definiuje czy właściwość/pole będzie serializowane za pomocą klasy XmlCollectionItemSerializationProviderRT
		/// </summary>
		/// <param name="a_serializedMember">Serializowana właściwość</param>
		/// <param name="a_serializedType">Serializowany typ</param>
		/// <param name="a_attributeProvider">Atrybuty serializowanej właściwości</param>
		/// <returns>True jeżeli będzie serializowana za pomocą klasy XmlCollectionItemSerializationProviderRT</returns>
		public static bool CanHandle(MemberInfoWrapper a_serializedMember, Type a_serializedType, ICustomAttributeProvider a_attributeProvider)
		{
			if (Utility.IsType(a_serializedMember) && Utility.IsCollection(a_serializedMember))
			{
				// An explicit XmlAttribute or XmlElement on the member hands it to other plug-ins,
				// even when it is a collection.
				if (a_serializedMember.IsDefined(typeof(XmlAttributeAttribute), false) ||
					a_serializedMember.IsDefined(typeof(XmlElementAttribute), false))
					return false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Metoda zwraca typ elementu IEnumerable/IEnumerable[T]
		/// </summary>
		/// <param name="a_serializedType">Serializowany typ, może być null</param>
		/// <param name="a_savedType">Zapisany typ, może być null</param>
		/// <param name="a_elementName">Nazwa elementu</param>
		/// <param name="a_attributeProvider">Atrybuty serializowanego elementu/parametru/właściwości</param>
		/// <returns>Typ elementu IEnumerable/IEnumerable[T]</returns>
		private static Type GetCollectionItemElementType(Type a_serializedType, string a_savedType,
			string a_elementName, ICustomAttributeProvider a_attributeProvider)
		{
			if (a_serializedType != null)
				return a_serializedType;

			if (a_savedType != null)
				return GetCachedType(a_savedType);
			
			// With no declared or saved type the element name must match an XmlArrayItem
			// attribute; no null check is made on the lookup result.
			var attr = a_attributeProvider.GetXmlArrayItemAttributeByName(a_elementName);
			return attr.Type;
		}

		/// <summary>
		/// Metoda zwraca nazwę elementu IEnumerable/IEnumerable[T]
		/// </summary>
		/// <param name="a_ctx">Konetext serializacji</param>
		/// <param name="a_type">(out) Zapisany typ w formacie xsi:type</param>
		/// <returns>Nazwa elementu</returns>
		private static string GetCollectionItemElementNameRT(SerializeContext a_ctx, out string a_type)
		{
			a_type = null;
			if (a_ctx.SerializedValue != null)
			{
				var valueType = a_ctx.SerializedValue.GetType();
				// An item attribute matching the concrete type wins and must carry ElementName; a
				// matching attribute without it is treated as a configuration error.
				var itemAttr = a_ctx.AttributeProvider.GetXmlArrayItemAttributeByType(valueType);
				if (!(itemAttr is null))
				{
					if (!string.IsNullOrEmpty(itemAttr.ElementName))
						return itemAttr.ElementName;
					throw new SerializationException(valueType, a_ctx.SerializedMember.Name, "Atrybut XmlArrayItemAttribute nie ma ustwionej właściwości ElementName");
				}
				// The type name is kept only when no type-specific attribute matched, so the
				// reader can later restore the concrete type.
				a_type = XmlSerializersConfiguration.GetTypeName(valueType);
			}
			// The attribute looked up with a null type acts as the default for items of any type,
			// and for null items.
			var defaultItemAttr = a_ctx.AttributeProvider.GetXmlArrayItemAttributeByType(null);
			if (!(defaultItemAttr is null))
			{
				if (!string.IsNullOrEmpty(defaultItemAttr.ElementName))
					return defaultItemAttr.ElementName;
				throw new SerializationException(a_ctx.SerializedMember.GetSerializedType, a_ctx.SerializedMember.Name, "Domyślny atrybut XmlArrayItemAttribute nie ma ustwionej właściwości ElementName");
			}
			// Fallback name when no item attribute exists at all.
			return "AnyType";
		}
	}
}
