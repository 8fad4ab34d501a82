/*
 * Drives menu loading with test parts. LineSerializer turns file text into one item per line,
 * PathStrategy picks the file from the context, and NewCache assembles a FileLoader and a cache by
 * type name as configuration would. Tests show a caching cache returning the same Menu after the
 * file changes while NoCache rereads it. They also show a non-string context falling back to the
 * default file, a missing file caching nothing, and render constraints either editing the loaded
 * items or replacing them. Each test writes its files into its own temporary directory.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using RentaRel.Framework.Menu;
using Xunit;

namespace RentaRel.Tests.FrameworkMenu
{
    public class MenuLoadingTests : IDisposable
    {
        /// <summary>
        /// The unique name keeps test instances apart; Dispose removes the directory with its
        /// files.
        /// </summary>
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "menu021-" + Guid.NewGuid().ToString("N"));

        public MenuLoadingTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDir, true);
        }

        [Theory]
        [InlineData("DictionaryCache", true)]
        [InlineData("NoCache", false)]
        public void StrategyLoadsFileThroughCache_HitOrReload(string a_strCache, bool a_bCached)
        {
            string strFile = Write("a.menu", "A\nB");
            IMenuCache oCache = NewCache(a_strCache, null);
            var oStrategy = new PathStrategy();

            Menu oFirst = oStrategy.LoadMenu(oCache, (object)strFile);
            // Rewriting the file between loads tells a cached Menu from a reread one.
            File.WriteAllText(strFile, "C");
            Menu oSecond = oStrategy.LoadMenu(oCache, (object)strFile);

            Assert.Equal("A,B", Texts(oFirst.Items));
            // DictionaryCache must hand back the very same Menu, NoCache a new one with the new
            // text.
            Assert.Equal(a_bCached, ReferenceEquals(oFirst, oSecond));
            Assert.Equal(a_bCached ? "A,B" : "C", Texts(oSecond.Items));
            Assert.Equal(a_bCached, oCache.InCache(strFile));
        }

        [Fact]
        public void ContextOfOtherType_LoadsDefaultMenu()
        {
            var oStrategy = new PathStrategy { DefaultFile = Write("default.menu", "Home") };

            // The int context ends up as no specific menu, so DefaultFile is loaded through the
            // cache.
            Assert.Equal("Home", Texts(oStrategy.LoadMenu(NewCache("DictionaryCache", null), 42).Items));
        }

        [Fact]
        public void MissingFile_Throws_AndNothingIsCached()
        {
            string strFile = Path.Combine(m_strDir, "none.menu");
            IMenuCache oCache = NewCache("DictionaryCache", null);

            Assert.Throws<FileNotFoundException>(() => new PathStrategy().LoadMenu(oCache, (object)strFile));
            // A failed load leaves no cache entry behind.
            Assert.False(oCache.InCache(strFile));
        }

        /// <summary>
        /// The loader applies the render constraint to the loaded items; editing the collection it is given.
        /// </summary>
        [Theory]
        [InlineData("RentaRel.Framework.Menu.NoRenderConstraint, RentaRel.Framework.Menu", "A,B")]
        [InlineData("RentaRel.Tests.FrameworkMenu.DropBConstraint, RentaRel.Tests", "A")]
        public void RenderConstraint_FiltersLoadedItemsInPlace(string a_strConstraint, string a_strExpected)
        {
            string strFile = Write("c.menu", "A\nB");
            // Type.GetType with true throws if the name does not resolve, so a wrong type name
            // fails the test at once.
            var oConstraint = (IMenuRenderConstraint)Activator.CreateInstance(Type.GetType(a_strConstraint, true));

            Assert.Equal(a_strExpected, Texts(NewCache("NoCache", oConstraint).GetMenu(strFile).Items));
        }

        [Fact]
        public void RenderConstraint_ReturnedCollectionBecomesTheItems()
        {
            string strFile = Write("d.menu", "A\nB");

            // KeepAConstraint returns a new collection; the items must be that collection, not the
            // original one.
            Assert.Equal("A", Texts(NewCache("NoCache", new KeepAConstraint()).GetMenu(strFile).Items));
        }

        /// <summary>
        /// Builds the pieces as configuration names them: FileLoader with a serializer, and a cache.
        /// </summary>
        private static IMenuCache NewCache(string a_strCache, IMenuRenderConstraint a_constraint)
        {
            // Created from the type name as configuration would be; only the interface is used
            // afterwards.
            var oLoader = (IMenuLoader)Activator.CreateInstance(Type.GetType("RentaRel.Framework.Menu.FileLoader, RentaRel.Framework.Menu", true));
            oLoader.Serializer = new LineSerializer();
            // May be null, as in the cache tests, where items are left as loaded.
            oLoader.RenderConstraint = a_constraint;
            var oCache = (IMenuCache)Activator.CreateInstance(Type.GetType("RentaRel.Framework.Menu." + a_strCache + ", RentaRel.Framework.Menu", true));
            // The cache obtains its menus through this loader.
            oCache.Loader = oLoader;
            return oCache;
        }

        private string Write(string a_strName, string a_strText)
        {
            string strFile = Path.Combine(m_strDir, a_strName);
            File.WriteAllText(strFile, a_strText);
            return strFile;
        }

        private static string Texts(Collection<IMenuItem> a_items)
        {
            // Item texts joined with commas, e.g. "A,B", so a whole menu compares as one string.
            return string.Join(",", a_items.Select(a_item => a_item.Text));
        }
    }

    /// <summary>
    /// The concrete Menu that LineSerializer fills.
    /// </summary>
    public class TestMenu : Menu
    {
    }

    /// <summary>
    /// Only Text is read by the tests; Items and Rights start empty and cannot be replaced.
    /// </summary>
    public class TestItem : IMenuItem
    {
        public object Id { get; set; }
        public IMenuItem Parent { get; set; }
        public Collection<IMenuItem> Items { get; } = new Collection<IMenuItem>();
        public string Text { get; set; }
        public string Tooltip { get; set; }
        public int Width { get; set; }
        public Collection<string> Rights { get; } = new Collection<string>();
        public string LeftImage { get; set; }
        public string RightImage { get; set; }
    }

    /// <summary>
    /// One item per line of the file.
    /// </summary>
    public class LineSerializer : IMenuSerializer
    {
        public object Serialize(Menu a_items)
        {
            // The tests only read menus.
            throw new NotSupportedException();
        }

        public Menu Deserialize(object a_data)
        {
            var oMenu = new TestMenu();
            // The file text arrives as a string: "A", newline, "B" gives items A and B, and a
            // trailing newline would add an item with empty text.
            foreach (string strLine in ((string)a_data).Split('\n'))
                oMenu.Items.Add(new TestItem { Text = strLine });
            return oMenu;
        }
    }

    /// <summary>
    /// The context is the menu file; without one, DefaultFile is loaded.
    /// </summary>
    public class PathStrategy : BaseLoadingStrategy<string, string>
    {
        public string DefaultFile { get; set; }

        protected override bool IsSpecificMenuSet(string a_context, out string a_id)
        {
            // The context itself is the file path; a null context means no specific menu.
            a_id = a_context;
            return a_context != null;
        }

        protected override Menu GetDefaultMenu(IMenuCache a_cache, string a_context)
        {
            // The default file also goes through the cache, so it is cached like any other.
            return a_cache.GetMenu(DefaultFile);
        }
    }

    public class DropBConstraint : IMenuRenderConstraint
    {
        public Collection<IMenuItem> FilterData(Collection<IMenuItem> a_data)
        {
            // First throws if no item reads B, so the menu must contain a B.
            a_data.Remove(a_data.First(a_item => a_item.Text == "B"));
            // The same collection is returned after the removal, which is what the in-place test
            // relies on.
            return a_data;
        }

        public object Context { get; set; }
    }

    public class KeepAConstraint : IMenuRenderConstraint
    {
        public Collection<IMenuItem> FilterData(Collection<IMenuItem> a_data)
        {
            // ToList copies the matches, so the original collection is left untouched.
            return new Collection<IMenuItem>(a_data.Where(a_item => a_item.Text == "A").ToList());
        }

        public object Context { get; set; }
    }
}
