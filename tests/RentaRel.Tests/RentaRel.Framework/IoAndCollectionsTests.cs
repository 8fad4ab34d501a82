/*
 * Unit tests of stream editing, indexed collections, key-value config files, XML merging and
 * comparison, a sorted multimap, a cache and a blocking queue. Each test builds its own objects.
 * The XML test works in a temporary folder, which it deletes in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using RentaRel.Framework.Collections;
using RentaRel.Framework.Environment.Configuration;
using RentaRel.Framework.IO;
using RentaRel.Framework.Threading;
using RentaRel.Framework.Utilities.Xml;
using Xunit;

namespace RentaRel.Tests.RentaRelFramework
{
  public class IoAndCollectionsTests
  {
    [Fact]
    public void EditableStreamShowsPendingEditsAndSavesThemIntoBaseStream()
    {
      var baseStream = new MemoryStream();
      baseStream.Write(Encoding.ASCII.GetBytes("Hello World"), 0, 11);
      var stream = new EditableStream(baseStream);

      // Offsets refer to the edited view: the insert gives "Hello, World", and the edit at 7,
      // length 5, replaces "World" with "There!". Save writes the edits into the base stream and
      // clears IsModified.
      stream.InsertAt(5, Encoding.ASCII.GetBytes(","));
      stream.EditAt(7, 5, Encoding.ASCII.GetBytes("There!"));
      var view = new byte[stream.Length];
      stream.Position = 0;
      stream.Read(view, 0, view.Length);
      stream.Save();

      Assert.Equal("Hello, There!", Encoding.ASCII.GetString(view));
      Assert.Equal("Hello, There!", Encoding.ASCII.GetString(baseStream.ToArray()));
      Assert.False(stream.IsModified);
    }

    [Fact]
    public void EditableStreamShiftsLaterEditByLengthChangeOfEarlierEdit()
    {
      var stream = new EditableStream(new MemoryStream(Encoding.ASCII.GetBytes("Hello World")));

      // Both edits use offsets in the original text. The edit at 0 shrinks "Hello" to "Hi", and
      // the earlier edit at 6 must shift by 3 to keep replacing "World", giving "Hi There!".
      stream.EditAt(6, 5, Encoding.ASCII.GetBytes("There!"));
      stream.EditAt(0, 5, Encoding.ASCII.GetBytes("Hi"));
      var view = new byte[stream.Length];
      stream.Position = 0;
      stream.Read(view, 0, view.Length);

      Assert.Equal("Hi There!", Encoding.ASCII.GetString(view));
    }

    [Fact]
    public void EditableStreamGrowsWithZeroBytesToLengthSetPastItsEnd()
    {
      var stream = new EditableStream(new MemoryStream(Encoding.ASCII.GetBytes("Hi")));

      // Setting a length of 4 on a 2-byte stream pads it with two zero bytes.
      stream.SetLength(4);
      var view = new byte[4];
      stream.Position = 0;
      stream.Read(view, 0, view.Length);

      Assert.Equal(4, stream.Length);
      Assert.Equal(new byte[] { (byte)'H', (byte)'i', 0, 0 }, view);
    }

    [Fact]
    public void IndexedCollectionKeepsIndexOfRemainingItemWithSameKey()
    {
      var items = new IndexedCollection<Tuple<string, int>>();
      // Indexes the items by the Item1 property. Both items share the key "k", and after the first
      // is removed the key must still find the second.
      items.Index("Item1");
      var first = Tuple.Create("k", 1);
      var second = Tuple.Create("k", 2);
      items.Add(first);
      items.Add(second);

      items.Remove(first);

      Assert.Same(second, items["k"]);
    }

    [Fact]
    public void KeyValueSectionFileIsReadPerSection()
    {
      // Lines starting with # are skipped and spaces around keys and values are trimmed. A value
      // is split at the first = only, so x gets "y = z"; T reads as true.
      var sections = KeyValueConfig.ReadFromSectionFile(new StringReader("[s1]\n# comment\nb=T\nn = 5\n[s2]\nx = y = z"));

      Assert.True(sections["s1"].ReadBool("b"));
      Assert.Equal(5, sections["s1"].ReadInt("n"));
      Assert.Equal("y = z", sections["s2"].ReadString("x"));
    }

    [Fact]
    public void KeyValueErrors()
    {
      // Must throw for a section that appears twice and for a bool value such as "maybe".
      Assert.Throws<Exception>(() => KeyValueConfig.ReadFromSectionFile(new StringReader("[s]\na=1\n[s]\nb=2")));
      Assert.Throws<Exception>(() => KeyValueConfig.ReadFromFile(new StringReader("b=maybe")).ReadBool("b"));
    }

    [Fact]
    public void XmlMergeMergesFileIntoTargetAndRevertsIt()
    {
      var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xml020-" + Guid.NewGuid().ToString("N"))).FullName;
      try
      {
        var source = Path.Combine(dir, "source.xml");
        var target = Path.Combine(dir, "target.xml");
        File.WriteAllText(source, "<config><add key=\"a\" value=\"2\" /><add key=\"b\" value=\"1\" /></config>");
        File.WriteAllText(target, "<config><add key=\"a\" value=\"1\" /><other /></config>");
        // With no special handlers, add elements are matched by key: a takes the source value 2, b
        // is appended and other stays. Reverting must remove both add elements and leave only
        // other.
        var merge = new XmlMerge(new System.Collections.Generic.Dictionary<XName, Action<XElement, XElement>>());

        merge.MergeFile(source, target);
        var merged = XElement.Load(target);
        merge.RevertFile(source, target, new string[0]);
        var reverted = XElement.Load(target);

        Assert.Equal(new[] { "a=2", "b=1" }, merged.Elements("add").Select(e => e.Attribute("key").Value + "=" + e.Attribute("value").Value));
        Assert.NotNull(merged.Element("other"));
        Assert.Equal(new[] { "other" }, reverted.Elements().Select(e => e.Name.LocalName));
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }

    [Theory]
    [InlineData("<a><b x=\"1\" /></a>", null)]
    [InlineData("<a><b x=\"2\" /></a>", "/a/b/@x")]
    [InlineData("<a><b x=\"1\" /><c /></a>", "/a")]
    public void XmlComparisonReportsPathOfFirstDifference(string a_actual, string a_path)
    {
      // A null result means the two trees are equal; otherwise Actual is the first differing node.
      // A changed attribute gives /a/b/@x, and an extra child gives its parent /a.
      var result = XElement.Parse("<a><b x=\"1\" /></a>").AreEqual(XElement.Parse(a_actual));

      Assert.Equal(a_path, result?.Actual.GetPath());
    }

    [Fact]
    public void SortedMultimapKeepsEveryValueInKeyOrder()
    {
      var map = new SortedMultimap();
      map.Add(2, "b1");
      map.Add(1, "a");
      map.Add(2, "b2");

      // Values come out in key order, and values under the same key keep their order of adding, so
      // Get(2, 1) is the second value at key 2.
      Assert.Equal(new object[] { "a", "b1", "b2" }, map.Cast<object>().ToArray());
      Assert.Equal(2, map.CountAtKey(2));
      Assert.Equal("b2", map.Get(2, 1));
    }

    [Fact]
    public void CacheBuildsEachItemOnce()
    {
      var cache = new CacheSlim<string, object>();
      var builds = 0;

      var first = cache.GetOrCreateItem("k", () => { builds++; return new object(); });
      // The second factory must not run, because the key already holds an item.
      var second = cache.GetOrCreateItem("k", () => { builds++; return new object(); });

      Assert.Same(first, second);
      Assert.Equal(1, builds);
    }

    [Fact]
    public void BlockingQueueTimesOut()
    {
      // Holds one item with a 50 ms timeout: a dequeue from the empty queue returns null, and an
      // enqueue onto the full queue throws TimeoutException without losing the item already
      // queued.
      var queue = new BlockingQueue<string>(1, new Locker(), 50);

      Assert.Null(queue.Dequeue(50));
      queue.Enqueue("a");
      Assert.Throws<TimeoutException>(() => queue.Enqueue("b"));
      Assert.Equal("a", queue.Dequeue());
    }
  }
}
