/*
 * Writes each member as its own XML element and reads it back. It also orders members so that XML
 * attribute members come first, then a start-element marker, then elements ranked by their
 * declared Order, then all other members. On write, NamesCache keys the element name, namespace
 * and type label by value type, member and attribute provider, and SerializeInner receives them.
 * On read, the shared XmlBufferedReader skips ahead to the first element the tester expects. Each
 * matching element is then stored in the DataBag under the member's name. The element's type comes
 * from a sealed declared type, a saved type label, or member attributes, with optional conversion
 * to the declared type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using System.Xml.Serialization;
using System.Xml;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
  /// <summary>
  /// Serializator elementów xml, każdy element w osobnym tagu
  /// </summary>
  // RUNTIME ONLY
  public class XmlElementSerializationProviderRT : XmlSerializationProviderRT
  {
    // RUNTIME ONLY
    public override void Serialize(SerializeContext a_ctx)
    {
      // A null value gives a null type key, so every null value of the same member shares one
      // cache entry, and GetElementNameRT skips its per-type lookup and leaves the type label
      // null.
      Type serializedType = a_ctx.SerializedValue != null ? a_ctx.SerializedValue.GetType() : null;
      // The lambda computes the name, namespace and type label that the cache keeps for this key.
      var structure = NamesCache.GetOrAdd(serializedType, (MemberInfo)a_ctx.SerializedMember, a_ctx.AttributeProvider, () =>
      {
        string nameSpace;
        string type;
        var name = GetElementNameRT(a_ctx, out nameSpace, out type);
        return new XmlElementNamesCache.ElementNameInfo(name, nameSpace, type);
      });

      SerializeInner(a_ctx, structure.LocalName, structure.NameSpace, structure.Type);
    }

    // RUNTIME ONLY
    public override void Deserialize(DeserializeContext a_ctx)
    {
      // The cast requires an XmlBufferedReader; any other reader type makes it throw
      // InvalidCastException.
      XmlBufferedReader reader = (XmlBufferedReader)a_ctx.Reader;
      reader.Return();

      // Typ deserializowany
      Type deserializedType = a_ctx.Context.Descriptor.ClassType;

      // Ustawianie ekspektacji
      var testerFor = DeserializationNamesCache.GetTesterFor(deserializedType, a_ctx.DeserializedMember.MemberInfoWrapper, a_ctx.Context.Descriptor);

      // Przewiń reader do pierwszego elementu spełniającego wstępne warunki
      string currentElementName = XmlConvert.DecodeName(reader.Name);
      // Rejected elements are skipped whole, subtree included. The scan stops at the first
      // expected name or at any non-element node such as an end tag, so a member with no matching
      // element never reaches Store.
      while (!testerFor.IsExpectedCurrently(currentElementName) && reader.NodeType == XmlNodeType.Element)
      {
        reader.Skip();
        currentElementName = XmlConvert.DecodeName(reader.Name);
      }

      // Tak długo jak jest to element który ma być ostatecznie zdeserializowany
      while (reader.IsStartElement() && testerFor.IsExpectedCurrently(currentElementName))
      {
        // The flag is read on every pass; both branches advance the reader and return the decoded
        // name of the next node, which drives the loop condition.
        if (XmlSerializersConfiguration.OptimizeXml)
        {
          currentElementName = DeserializeNewBechavior(a_ctx, reader, currentElementName);
          continue;
        }
        
        currentElementName = DeserializeOldBechavior(a_ctx, reader, currentElementName);
      }
    }

    /// <summary>
    /// Reads one element where null is marked by isNull="true" rather than by an empty tag. Both
    /// branches expect a separate end tag, which ReadEndElement consumes below.
    /// </summary>
    private static string DeserializeNewBechavior(DeserializeContext a_ctx, XmlBufferedReader reader, string currentElementName)
    {
      // NOTE : Ten tag musi być zakmnięty później!
      var endElementName = reader.Name;
      // Only an exact match with "true" selects the null path; anything else goes on to type
      // resolution.
      if (XmlSerializersConfiguration.GetAttributeBuildInSerializer(reader, "isNull") == "true")
      {
        // deserializuj instancję NULL
        reader.ReadStartElement();
        a_ctx.DataBag.Store(a_ctx.DeserializedMember.MemberInfoWrapper.Name, null); // skoro null to null
      }
      else
      {
        // The saved type label may be null, and GetElementTypeRT then falls back to the declared
        // type or to member attributes.
        var savedValueType = XmlSerializersConfiguration.GetAttributeBuildInSerializer(reader, "type");

        // Zdobycie zadanego typu
        Type savedType;
        Type expectedType;
        savedType = GetElementTypeRT(a_ctx, savedValueType, currentElementName, out expectedType);

        // Sprawdź każdy specjalny serializator
        var parser = GetParser(savedType);

        // jeżeli nie można sparsować
        object value;
        // When GetParser returns a delegate, the start tag is consumed and only the element's text
        // is passed to it, which leaves the reader on the end tag.
        if (parser != null)
        {
          reader.ReadStartElement();
          value = parser(reader.ReadString());
        }
        else
        {
          // Deserializacja właściwej zawartości
          value = a_ctx.Context.Deserialize(savedType, a_ctx.AttributeProvider);

          // jezeli zostaly jakies elementy, to je ignoruj
          while (reader.NodeType == XmlNodeType.Element)
            reader.Skip();
        }

        // transformacja obiektu
        if (expectedType != null && expectedType != savedType)
          value = Utility.AutoConvert(savedType, expectedType, value);

        // Zapamiętanie wyniku
        a_ctx.DataBag.Store(a_ctx.DeserializedMember.MemberInfoWrapper.Name, value);
      }

      // Drugie ReadStartElement kończące element 
      try
      {
        // Every branch must leave the reader on this element's end tag: the null branch after
        // ReadStartElement, the parser branch after ReadString, and the nested branch after
        // skipping leftover child elements.
        reader.ReadEndElement();
      }
      catch (XmlException ex)
      {
        // The XmlException is wrapped with the expected and actual tag names. An isNull element
        // written as an empty tag has no separate end tag and lands here.
        throw new Exception($"Spodziewano się tagu zamykającego: '{endElementName}' ale napotkano tag '{reader.Name}'. Sprawdź czy problemem nie jest atrybut isNull.", ex);
      }

      // Przejście na następny element
      currentElementName = XmlConvert.DecodeName(reader.Name);
      return currentElementName;
    }

    /// <summary>
    /// Reads one element where an empty tag such as &lt;Name/&gt; means null. Otherwise the type is
    /// resolved and the content read as in DeserializeNewBechavior, but ReadEndElement runs only
    /// for non-empty elements, and its errors are not wrapped.
    /// </summary>
    private static string DeserializeOldBechavior(DeserializeContext a_ctx, XmlBufferedReader reader, string currentElementName)
    {
      // Nie każdy element posiada jakąś zawartość
      if (reader.IsEmptyElement)
      {
        // Tylko przejście na następny element
        reader.ReadStartElement();

        // Taki element to obiekt NULL
        a_ctx.DataBag.Store(a_ctx.DeserializedMember.MemberInfoWrapper.Name, null);
      }
      else
      {
        // Zdobycie metadanych typu
        var savedValueType = XmlSerializersConfiguration.GetAttributeBuildInSerializer(reader, "type");

        // Zdobycie zadanego typu
        Type savedType, expectedType;
        savedType = GetElementTypeRT(a_ctx, savedValueType, currentElementName, out expectedType);

        // Sprawdź każdy specjalny serializator
        var parser = GetParser(savedType);

        // jeżeli nie można sparsować
        object value;
        if (parser != null)
        {
          reader.ReadStartElement();
          value = parser(reader.ReadString());
        }
        else
        {
          // Deserializacja właściwej zawartości
          value = a_ctx.Context.Deserialize(savedType, a_ctx.AttributeProvider);

          // jezeli zostaly jakies elementy, to je ignoruj
          while (reader.NodeType == XmlNodeType.Element)
            reader.Skip();
        }

        // transformacja obiektu
        if (expectedType != null && expectedType != savedType)
          value = Utility.AutoConvert(savedType, expectedType, value);

        // Zapamiętanie wyniku
        a_ctx.DataBag.Store(a_ctx.DeserializedMember.MemberInfoWrapper.Name, value);

        // Drugie ReadStartElement kończące element 
        reader.ReadEndElement();
      }

      // Przejście na następny element
      currentElementName = XmlConvert.DecodeName(reader.Name);
      return currentElementName;
    }

    /// <summary>
    /// Claims every member accepted by Utility.IsMember unless it carries XmlAttributeAttribute.
    /// The type and attribute-provider arguments are not consulted.
    /// </summary>
    public static bool CanHandle(MemberInfoWrapper a_serializedMember, Type a_serializedType, ICustomAttributeProvider a_attributeProvider)
    {
      if (Utility.IsMember(a_serializedMember))
      {
        // czy element posiada atrybut XmlAttribute
        if (a_serializedMember.IsDefined(typeof(XmlAttributeAttribute), false))
          return false;

        return true;
      }

      return false;
    }

    // RUNTIME ONLY
    private static string GetElementNameRT(SerializeContext a_ctx, out string a_nameSpace, out string a_type)
    {
      // Both outputs start null so that an early return leaves no type label. a_nameSpace is never
      // assigned afterwards, so the cached namespace is always null.
      a_type = null;
      a_nameSpace = null;

      // Names are tried in this order: the element attribute for the runtime type, the element
      // attribute with no type, the XmlArray ElementName, the XmlCommaArray ElementName, then the
      // member name. Example: a value with no type-specific attribute records a type label from
      // GetTypeName and falls through to the later checks.
      if (a_ctx.SerializedValue != null)
      {
        // Pobranie atrybutu z serializowanego obiektu
        var type = a_ctx.SerializedValue.GetType();
        var attrElement = a_ctx.AttributeProvider.GetXmlElementAttributeByType(type);
        // A type-specific attribute returns before a_type is set. On reading, GetElementTypeRT
        // maps the element name back to the type through GetXmlElementAttributeByName.
        if (attrElement != null)
          return GetXmlElementName(a_ctx.AttributeProvider, attrElement);

        // Jeżeli nie ma atrybutu to zapamiętaj nazwę typu obiektu
        a_type = XmlSerializersConfiguration.GetTypeName(type);
      }

      // Pobiera nazwę z atrybutu z pustym typem
      var attrElementEmpty = a_ctx.AttributeProvider.GetXmlElementAttributeByType(null);
      if (attrElementEmpty != null)
        return GetXmlElementName(a_ctx.AttributeProvider, attrElementEmpty);

      // Pobiera nazwę z obiektu
      var attrArray = a_ctx.AttributeProvider.GetCustomAttributes<XmlArrayAttribute>(false).FirstOrDefault();
      // An XmlArray or XmlCommaArray attribute without an ElementName throws instead of falling
      // back to the member name.
      if (attrArray != null)
      {
        if (!String.IsNullOrEmpty(attrArray.ElementName))
          return attrArray.ElementName;
        throw new SerializationException(a_ctx.SerializedMember.GetSerializedType, a_ctx.SerializedMember.Name, "Atrybut XmlArrayAttribute nie ma ustwionej właściwości ElementName");
      }

      // Pobiera nazwę z obiektu
      var attrComma = a_ctx.AttributeProvider.GetCustomAttributes<XmlCommaArrayAttribute>(false).FirstOrDefault();
      if (attrComma != null)
      {
        if (!String.IsNullOrEmpty(attrComma.ElementName))
          return attrComma.ElementName;
        throw new SerializationException(a_ctx.SerializedMember.GetSerializedType, a_ctx.SerializedMember.Name, "Atrybut XmlComaArrayAttribute nie ma ustwionej właściwości ElementName");
      }

      // Zwróc nazwę członka
      return a_ctx.SerializedMember.Name;
    }

    /// <summary>
    /// The cast requires the attribute provider to be a MemberInfoWrapper, and it is reached only
    /// when ElementName is empty.
    /// </summary>
    private static string GetXmlElementName(ICustomAttributeProvider a_attributeProvider, XmlElementAttribute a_attrElement)
    {
      // Jeżeli atrybut nie ma nazwy, to weź nazwę zadeklarowanego członka
      if (String.IsNullOrEmpty(a_attrElement.ElementName))
        return ((MemberInfoWrapper)a_attributeProvider).Name;
      return a_attrElement.ElementName;
    }


    /// <summary>
    /// Resolves the type to build for one element. Checks run in order: sealed declared type, saved
    /// type label, element attribute matched by name, XmlSealedType, XmlAutoConvert, else throw.
    /// a_expectedType is set only on the XmlAutoConvert path, and the caller then converts the
    /// value to it.
    /// </summary>
    private static Type GetElementTypeRT(DeserializeContext a_context, string a_savedType, string a_elementName, out Type a_expectedType)
    {
      a_expectedType = null;

      // Jeżeli znany jest typ w danego membera, to znaczy że ma sealed
      var type = a_context.DeserializedType;
      // A sealed declared type cannot hold a subtype, so any saved type label is ignored.
      if (type != null && type.IsSealed)
        return type;

      // Jeżeli zapisany jest typ, to znaczy że serializator zdecydował iż nie sa to takie same typy
      if (a_savedType != null)
        return GetCachedType(a_savedType);

      // Szukaj po nazwie typu
      var attrElementByName = a_context.AttributeProvider.GetXmlElementAttributeByName(a_elementName);
      if (attrElementByName != null)
        return attrElementByName.Type;

      // Sprawdz czy ma atrybut XmlSealedType
      var attrSealedType = a_context.AttributeProvider.GetCustomAttributes<XmlSealedTypeAttribute>(false).FirstOrDefault();
      if (attrSealedType != null)
        return attrSealedType.Type;

      // Sprawdz czy ma atrybut XmlAutoConvert
      var attrAutoConvert = a_context.AttributeProvider.GetCustomAttributes<XmlAutoConvertAttribute>(false).FirstOrDefault();
      if (attrAutoConvert != null)
      {
        a_expectedType = a_context.DeserializedMember.MemberInfoWrapper.GetSerializedType;
        // Example: a member declared as int with XmlAutoConvert(typeof(string)) is read as a
        // string, then passed by the caller to Utility.AutoConvert with int as the target.
        return attrAutoConvert.Type;
      }

      // With no rule left to pick a type, the error names the element, declared type, member kind,
      // member name and declaring type.
      throw new SerializationException(a_context.DeserializedMember.MemberInfoWrapper.DeclaringType, a_context.DeserializedMember.MemberInfoWrapper.Name,
        String.Format("Nie można dopasować typu deserializowanego elementu '{0}' do typu '{1}' na {2} '{3}' zadeklarowanym w '{4}'.",
        a_elementName, a_context.DeserializedMember.MemberInfoWrapper.GetSerializedType.AssemblyQualifiedName, a_context.DeserializedMember.MemberInfoWrapper.MemberType,
        a_context.DeserializedMember.MemberInfoWrapper.Name, a_context.DeserializedMember.MemberInfoWrapper.DeclaringType.AssemblyQualifiedName));
    }
  }

  /// <summary>
  /// AllowMultiple is true, but GetElementTypeRT reads only the first instance returned.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = true)]
  public sealed class XmlSealedTypeAttribute : Attribute
  {
    public XmlSealedTypeAttribute(Type a_type)
    {
      Type = a_type;
    }

    public Type Type { get; private set; }
  }


  /// <summary>
  /// Reorders members for XML. Because GetMembersInOrder is an iterator, nothing runs until it is
  /// enumerated. XmlAttribute members are yielded as soon as they are met, and the
  /// MemberInfoReadStartElement marker follows only after the whole input is scanned, so every
  /// attribute member precedes it.
  /// </summary>
  public class XmlSerializationOrderProvider : ISerializationOrderProvider
  {
    /// <summary>
    /// Restore order from metadata
    /// </summary>
    /// <param name="a_unorderedMembers">Category of unordered members</param>
    /// <returns>Category of ordered members</returns>
    public IEnumerable<MemberInfoWrapper> GetMembersInOrder(IEnumerable<MemberInfoWrapper> a_unorderedMembers)
    {
      // zwróc membery typu XmlAttribute

      List<MemberInfoWrapper> normalMembers = new List<MemberInfoWrapper>();
      // Pairs each member with its declared Order. OrderBy is stable, so members with equal Order
      // keep their input order.
      List<KeyValuePair<int, MemberInfoWrapper>> orderedMembers = new List<KeyValuePair<int, MemberInfoWrapper>>();

      // Lista wszystkich kolejnosci
      foreach (var unordered in a_unorderedMembers)
      {
        // Sprawdzenie czy ma atrybut XmlAttribute
        if (unordered.IsDefined(typeof(XmlAttributeAttribute), false))
        {
          yield return unordered;
          continue;
        }

        // Sprawdzenie czy mamy w oryginale XmlElementAttribute  
        var xmlElementAttribute = unordered.GetXmlElementsAttributeFirstWithOrder();
        // The first matching kind wins: for a member carrying several attributes, the element
        // Order beats the array Order, which beats the comma-array Order.
        if (xmlElementAttribute != null)
        {
          orderedMembers.Add(new KeyValuePair<int, MemberInfoWrapper>(xmlElementAttribute.Order, unordered));
          continue;
        }

        // Sprawdzenie czy mamy w oryginale XmlArrayAttribute
        var xmlArrayAttribute = unordered.GetXmlArrayAttributeWithOrder();
        if (xmlArrayAttribute != null)
        {
          orderedMembers.Add(new KeyValuePair<int, MemberInfoWrapper>(xmlArrayAttribute.Order, unordered));
          continue;
        }


        // Sprawdzenie czy mamy w oryginale XmlCommaArrayAttribute
        var xmlCommaArrayAttribute = unordered.GetXmlComaArrayAttributeWithOrder();
        if (xmlCommaArrayAttribute != null)
        {
          orderedMembers.Add(new KeyValuePair<int, MemberInfoWrapper>(xmlCommaArrayAttribute.Order, unordered));
          continue;
        }


        // Jeżeli nie zostało nic ustalone (members bez atrybutów lub bez zdefiniowanego order)
        normalMembers.Add(unordered);
      }

      yield return new MemberInfoReadStartElement();

      // Nie wszystkie elementy mają te atrybuty
      foreach (var memberInfo in orderedMembers.OrderBy(a_kvp => a_kvp.Key).Select(a_kvp => a_kvp.Value))
        yield return memberInfo;

      // Members with no ordered attribute come last, in input order. Example: A(Order 2),
      // B(attribute), C(no order), D(Order 1) yields B, marker, D, A, C.
      foreach (var normalMember in normalMembers)
        yield return normalMember;
    }

    public void Init(IExtensionContainer a_extensionContainer) { }
    /// <summary>
    /// The provider holds no state and Init ignores its container, so a fresh instance is an exact
    /// clone.
    /// </summary>
    public object Clone() { return new XmlSerializationOrderProvider(); }
  }
}
