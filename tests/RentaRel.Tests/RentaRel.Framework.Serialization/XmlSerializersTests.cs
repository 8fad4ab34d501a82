/*
 * Round-trips small model types through XmlSerializers: each test writes objects with an
 * XmlWriter, reads them back with an XmlReader and compares the results. The tests cover typed and
 * untyped roots, collection forms and their element names, null versus empty values, unknown
 * elements, IXmlSerializable members, and the failures for unsupported collections and
 * unresolvable type names. The private helpers set the shape that all round trips share: Write
 * indents the output, Read drops whitespace, and RoundTrip wraps the value in a Root element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization;
using RentaRel.Framework.Serialization.PlugIns.Xml;
using Xunit;
using SerializationException = RentaRel.Framework.Serialization.Common.SerializationException;

namespace RentaRel.Tests.FrameworkSerialization
{
  public enum Priority { Low, High }

  /// <summary>
  /// Children holds a RoleEntry and a plain Entry, so the graph test also checks that each item
  /// comes back as its own type from a list marked XmlSealedType.
  /// </summary>
  public class Entry
  {
    [XmlAttribute] public string Code { get; set; }
    public int? Limit { get; set; }
    public Priority Level { get; set; }
    public DateTime When { get; set; }
    public object Extra { get; set; }
    [XmlSealedType(typeof(List<Entry>))] public List<Entry> Children { get; set; }
  }

  public sealed class RoleEntry : Entry
  {
    public string Role { get; set; }
  }

  public class Item
  {
    [XmlAttribute] public int Id { get; set; }
  }

  /// <summary>
  /// Each member takes a different collection form: a plain array, inline It elements, Entry items,
  /// a comma-separated Csv element and a dictionary of mixed values.
  /// </summary>
  public class Bag
  {
    public int[] Numbers { get; set; }
    [XmlElement("It")] [XmlSealedType(typeof(List<Item>))] public List<Item> Inline { get; set; }
    [XmlArrayItem("Entry", typeof(Item))] public Item[] Entries { get; set; }
    [XmlCommaArray(ElementName = "Csv")] public int[] Csv { get; set; }
    [XmlSealedType(typeof(Dictionary<string, object>))] public Dictionary<string, object> Map { get; set; }
  }

  public class Box
  {
    public object Value { get; set; }
    public string Text { get; set; }
  }

  /// <summary>
  /// Count starts at 7, so a member missing from the XML can be told apart from one that was read;
  /// Done receives the elements no member claimed and keeps them in Unread.
  /// </summary>
  public class Hooked
  {
    public string Text { get; set; }
    public int Count { get; set; } = 7;
    public List<string> Unread;
    [OnDeserialized] private void Done(IEnumerable<string> a_rest) { Unread = new List<string>(a_rest); }
  }

  public class Custom : IXmlSerializable
  {
    public string V;
    public XmlSchema GetSchema() { return null; }
    /// <summary>
    /// Skip moves past the whole element once the attribute is read, leaving the reader on the next
    /// sibling, which CustomHolder.After checks.
    /// </summary>
    public void ReadXml(XmlReader a_reader) { V = a_reader.GetAttribute("v"); a_reader.Skip(); }
    public void WriteXml(XmlWriter a_writer) { a_writer.WriteAttributeString("v", V); }
  }

  public class CustomHolder
  {
    public Custom Custom { get; set; }
    public string After { get; set; }
  }

  public struct Span
  {
    public int From { get; set; }
    public int To { get; set; }
    /// <summary>
    /// From is left out when it is 0, so the round trip checks that the missing member keeps the
    /// struct default.
    /// </summary>
    public bool ShouldSerializeFrom() { return From != 0; }
  }

  public class Flagged { [XmlAttribute] public Priority? Level { get; set; } }

  /// <summary>
  /// A two-dimensional array and a non-generic Queue are the collection forms that
  /// UnsupportedCollections_FailWithSerializationException expects to be refused.
  /// </summary>
  public class GridHolder { public int[,] Grid { get; set; } = new int[1, 1]; }

  public class QueueHolder { public Queue Items { get; set; } = new Queue(); }

  public class XmlSerializersTests
  {
    [Fact]
    public void ObjectGraph_RoundTripsThroughPlugIns_InTheFormsOfBusinessPlatformMenuAndSdoCore()
    {
      Entry graph = new Entry {
        Code = "root", Limit = 5, Level = Priority.High, When = new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc), Extra = 42,
        Children = new List<Entry> { new RoleEntry { Code = "r", Role = "admin" }, new Entry { Code = "e" } }
      };

      // RentaRel.BusinessPlatform.Menu's MenuSerializer: own wrapper element; declaration and root are read by hand
      string menuXml = Write(a_w => { a_w.WriteStartElement("Menu"); XmlSerializers.Default.Serialize(graph, a_w); a_w.WriteEndElement(); });
      using (XmlReader reader = Read(menuXml)) {
        // The first Read lands on the XML declaration the writer emitted and the second on the
        // Menu element, which is the position Deserialize is handed.
        reader.Read(); reader.Read();
        AssertGraph(XmlSerializers.Default.Deserialize<Entry>(reader));
      }

      // RentaRel.archITekt.Sdo.Core's Xml: element that names its type, read back through the "type" attribute
      string typedXml = Write(a_w => XmlSerializers.NetCompliant.SerializeWithType(graph, a_w));
      using (XmlReader reader = Read(typedXml)) {
        // MoveToContent passes the declaration, so GetAttribute reads the type attribute on the
        // element that SerializeWithType wrote.
        reader.MoveToContent();
        AssertGraph((Entry)XmlSerializers.NetCompliant.Deserialize(reader, XmlSerializersConfiguration.GetType(reader.GetAttribute("type"))));
      }

      // RentaRel.BusinessPlatform.Menu's older definitions: the typed element under another root
      string oldXml = Write(a_w => { a_w.WriteStartElement("Definition"); XmlSerializers.Default.SerializeWithType(graph, a_w); a_w.WriteEndElement(); });
      using (XmlReader reader = Read(oldXml)) {
        // Three Reads pass the declaration and Definition and stop on the typed element itself.
        reader.Read(); reader.Read(); reader.Read();
        AssertGraph((Entry)XmlSerializers.Default.DeserializeWithType(reader));
      }
    }

    [Fact]
    public void Collections_KeepTheirItemsAndElementNames()
    {
      Bag bag = new Bag {
        Numbers = new[] { 1, 2 }, Inline = new List<Item> { new Item { Id = 1 }, new Item { Id = 2 } }, Entries = new[] { new Item { Id = 3 } },
        Csv = new[] { 4, 5, 6 }, Map = new Dictionary<string, object> { { "k", 1 }, { "s", "v" } }
      };

      // This text is written only to inspect element names; back comes from a separate round trip.
      string xml = Write(a_w => { a_w.WriteStartElement("Bag"); XmlSerializers.Default.Serialize(bag, a_w); a_w.WriteEndElement(); });
      Bag back = RoundTrip<Bag>(bag);
      Item[] items = RoundTrip<Item[]>(new[] { new Item { Id = 8 }, new Item { Id = 9 } });

      Assert.Contains("<Csv>4,5,6</Csv>", xml);
      Assert.Contains("<Entry Id=\"3\"", xml);
      // Counting "<It " with its trailing space matches start tags only, so two inline items give
      // 2.
      Assert.Equal(2, CountOf(xml, "<It "));
      Assert.Equal(new[] { 1, 2 }, back.Numbers);
      Assert.Equal(new[] { 1, 2 }, new[] { back.Inline[0].Id, back.Inline[1].Id });
      Assert.Equal(3, back.Entries[0].Id);
      Assert.Equal(new[] { 4, 5, 6 }, back.Csv);
      Assert.Equal(1, back.Map["k"]);
      Assert.Equal("v", back.Map["s"]);
      Assert.Equal(new[] { 8, 9 }, new[] { items[0].Id, items[1].Id });
    }

    [Theory]
    [InlineData(42)]
    [InlineData(2.5)]
    [InlineData(true)]
    [InlineData(Priority.High)]
    [InlineData("text")]
    [InlineData("")]
    [InlineData("  ")]
    [InlineData(null)]
    public void Values_RoundTripByDeclaredAndRecordedType_NullAndEmptyKeptApart(object a_value)
    {
      // Text is set only for strings, so the empty, blank and null cases must stay distinct on a
      // string member as well as on the object member. The object member must come back as int,
      // double, bool or Priority from the type recorded in the XML.
      Box back = RoundTrip<Box>(new Box { Value = a_value, Text = a_value as string });

      Assert.Equal(a_value, back.Value);
      Assert.Equal(a_value as string, back.Text);
    }

    [Fact]
    public void StructWithShouldSerialize_RoundTrips()
    {
      Span back = RoundTrip<Span>(new Span { From = 0, To = 2 });

      Assert.Equal(0, back.From);
      Assert.Equal(2, back.To);
    }

    [Fact]
    public void NullableEnumAttribute_RoundTripsNullAndValue()
    {
      Assert.Null(RoundTrip<Flagged>(new Flagged()).Level);
      Assert.Equal(Priority.High, RoundTrip<Flagged>(new Flagged { Level = Priority.High }).Level);
    }

    [Fact]
    public void UnknownElements_GoToOnDeserialized_MissingOnesKeepDefaults()
    {
      // Zzz and Other match no member; Unread must hold them in document order, with the empty
      // Other written back with an explicit end tag.
      Hooked back = Deserialize<Hooked>("<Hooked><Zzz>1</Zzz><Text>x</Text><Other a=\"b\" /></Hooked>");

      Assert.Equal("x", back.Text);
      Assert.Equal(7, back.Count);
      Assert.Equal("<Zzz>1</Zzz><Other a=\"b\"></Other>", string.Concat(back.Unread));
    }

    [Fact]
    public void XmlSerializableMember_ReadsOnlyItsOwnElement()
    {
      CustomHolder back = RoundTrip<CustomHolder>(new CustomHolder { Custom = new Custom { V = "z" }, After = "y" });

      Assert.Equal("z", back.Custom.V);
      Assert.Equal("y", back.After);
    }

    [Theory]
    [InlineData(typeof(GridHolder))]
    [InlineData(typeof(QueueHolder))]
    public void UnsupportedCollections_FailWithSerializationException(Type a_holderType)
    {
      // A default-constructed holder is enough, because the failure must come from the member's
      // type.
      Assert.Throws<SerializationException>(() => Write(a_w => XmlSerializers.Default.SerializeWithType(Activator.CreateInstance(a_holderType), a_w)));
    }

    [Fact]
    public void TypeNamesThatCannotBeResolved_Fail()
    {
      // The first call fails while resolving the type name on Value; the second hands
      // DeserializeWithType a Box element that has no type attribute.
      Assert.Throws<TypeLoadException>(() => Deserialize<Box>("<Box><Value type=\"nope:No.Such\">1</Value></Box>"));
      Assert.Throws<XmlException>(() => XmlSerializers.Default.DeserializeWithType(Read("<Box><Text>a</Text></Box>")));
    }

    [Theory]
    [InlineData(typeof(int))]
    [InlineData(typeof(List<string>))]
    [InlineData(typeof(Entry[]))]
    [InlineData(typeof(Dictionary<string, int?>))]
    [InlineData(typeof(KeyValuePair<int, RoleEntry>))]
    [InlineData(typeof(Dictionary<int[], string>))]
    public void TypeNames_WrittenShortAreReadBack_AndAssemblyQualifiedOnesStillRead(Type a_type)
    {
      // Each type must resolve both from the short name, which carries no version, and from its
      // assembly-qualified name; the cases cover generic, nullable, array, pair and array-keyed
      // types.
      string name = XmlSerializersConfiguration.GetTypeName(a_type);

      Assert.DoesNotContain("Version=", name);
      Assert.Equal(a_type, XmlSerializersConfiguration.GetType(name));
      Assert.Equal(a_type, XmlSerializersConfiguration.GetType(a_type.AssemblyQualifiedName));
    }

    private static void AssertGraph(Entry a_entry)
    {
      Assert.Equal("root", a_entry.Code);
      Assert.Equal(5, a_entry.Limit);
      Assert.Equal(Priority.High, a_entry.Level);
      Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc), a_entry.When);
      Assert.Equal(42, a_entry.Extra);
      Assert.Equal("admin", Assert.IsType<RoleEntry>(a_entry.Children[0]).Role);
      Assert.Equal("e", Assert.IsType<Entry>(a_entry.Children[1]).Code);
      // An unset nullable member must stay null rather than become 0.
      Assert.Null(a_entry.Children[1].Limit);
    }

    private static T RoundTrip<T>(T a_value)
    {
      // Every Serialize call in these tests is wrapped in an element of its own, here Root, and
      // Deserialize<T> then starts on that element.
      return Deserialize<T>(Write(a_w => { a_w.WriteStartElement("Root"); XmlSerializers.Default.Serialize(a_value, a_w); a_w.WriteEndElement(); }));
    }

    private static T Deserialize<T>(string a_xml)
    {
      using (XmlReader reader = Read(a_xml)) {
        reader.MoveToContent();
        return XmlSerializers.Default.Deserialize<T>(reader);
      }
    }

    private static string Write(Action<XmlWriter> a_write)
    {
      StringBuilder result = new StringBuilder();
      // Disposing the writer flushes it into result, so the text is taken only after the using
      // statement ends.
      using (XmlWriter writer = XmlWriter.Create(result, new XmlWriterSettings { Indent = true }))
        a_write(writer);
      return result.ToString();
    }

    private static XmlReader Read(string a_xml)
    {
      return XmlReader.Create(new StringReader(a_xml), new XmlReaderSettings { IgnoreWhitespace = true });
    }

    private static int CountOf(string a_text, string a_part)
    {
      // Splitting yields one piece more than there are matches: "a<It b<It c" gives three pieces,
      // so the count is 2.
      return a_text.Split(new[] { a_part }, StringSplitOptions.None).Length - 1;
    }
  }
}
