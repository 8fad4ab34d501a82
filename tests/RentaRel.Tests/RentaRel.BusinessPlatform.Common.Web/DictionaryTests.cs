/*
 * Builds an in-memory dictionary tree and checks what DictionaryControlDataAccess and the
 * dictionary combo box make of it. DicObject and its subclasses implement the dictionary
 * interfaces over plain lists: a collection answers lookups by walking its Children, skipping
 * inactive objects unless asked, and loads only itself as a structure. Each test gets a fresh
 * tree, registered through a DictionaryProvider in ObjectBuilder, and reads it in list mode, in
 * tree mode or by path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.Framework;
using RentaRel.Framework.Dictionaries;
using RentaRel.Framework.Dictionaries.Enums;
using Xunit;

namespace RentaRel.Tests.RentaRelBusinessPlatformCommonWeb
{
  /// <summary>
  /// A dictionary held in memory, as a host's loader would give it.
  /// </summary>
  internal class DicObject : IDictionaryObject
  {
    /// <summary>
    /// Each object gets a fresh id when built, so tests look objects up by the id of the instance
    /// they hold.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();
    public string Name { get; set; }
    public string Description { get; set; }
    public string DisplayValue { get; set; }
    public int Index { get; set; }
    public bool Active { get; set; } = true;
    public bool CheckIsActive() => Active;
    public IEnumerator<IDictionaryAttribute> GetAttributes() => Enumerable.Empty<IDictionaryAttribute>().GetEnumerator();
  }

  internal sealed class DicElement : DicObject, IDictionaryElement { }

  internal class DicCollection : DicObject, IDictionaryCollection, IDictionaryStructure, IDictionaryLoader
  {
    public readonly List<DicObject> Children = new List<DicObject>();

    /// <summary>
    /// Direct children come first, then, when recursive, the whole subtree of each child collection
    /// in turn; for the test tree that is Truck, the unnamed B-1 element, Cars, Van, Cart.
    /// </summary>
    private IEnumerable<DicObject> All(bool a_recursive) =>
      Children.Concat(a_recursive ? Children.OfType<DicCollection>().SelectMany(c => c.All(true)) : Enumerable.Empty<DicObject>());

    /// <summary>
    /// Keeps an object if inactive ones are wanted, if it is active, or if its id is the one to
    /// include, then narrows to the asked interface; with no id to include, the last test never
    /// matches.
    /// </summary>
    private IEnumerator<T> Get<T>(bool a_recursive, bool a_inactive, Guid? a_include = null) =>
      All(a_recursive).Where(o => a_inactive || o.Active || o.Id == a_include).OfType<T>().GetEnumerator();

    public IDictionaryView FindView(Guid a_id, bool a_recursive) => All(a_recursive).OfType<DicView>().FirstOrDefault(v => v.Id == a_id && v.Active);
    public IDictionaryView FindViewWithInactive(Guid a_id, bool a_recursive) => All(a_recursive).OfType<DicView>().FirstOrDefault(v => v.Id == a_id);
    public IDictionaryObject FindObjectWithInactive(Guid a_id, bool a_recursive) => All(a_recursive).FirstOrDefault(o => o.Id == a_id);
    public IEnumerator<IDictionaryObject> GetObjects(bool a_recursive) => Get<IDictionaryObject>(a_recursive, false);
    public IEnumerator<IDictionaryElement> GetElements(bool a_recursive) => Get<IDictionaryElement>(a_recursive, false);
    public IEnumerator<IDictionaryElement> GetElements(bool a_recursive, Guid a_include) => Get<IDictionaryElement>(a_recursive, false, a_include);
    public IEnumerator<IDictionaryElement> GetElementsWithInactive(bool a_recursive) => Get<IDictionaryElement>(a_recursive, true);
    public IEnumerator<IDictionaryCategory> GetCategories(bool a_recursive) => Get<IDictionaryCategory>(a_recursive, false);
    public IEnumerator<IDictionaryCategory> GetCategories(bool a_recursive, Guid a_include) => Get<IDictionaryCategory>(a_recursive, false, a_include);
    public IEnumerator<IDictionaryCategory> GetCategoriesWithInactive(bool a_recursive) => Get<IDictionaryCategory>(a_recursive, true);
    public IEnumerator<IDictionaryView> GetViews(bool a_recursive) => Get<IDictionaryView>(a_recursive, false);
    public IEnumerator<IDictionaryView> GetViews(bool a_recursive, Guid a_include) => Get<IDictionaryView>(a_recursive, false, a_include);
    public IEnumerator<IDictionaryView> GetViewsWithInactive(bool a_recursive) => Get<IDictionaryView>(a_recursive, true);

    /// <summary>
    /// The collection's own id finds itself; otherwise categories and views can match too, as they
    /// derive from DicCollection.
    /// </summary>
    public IDictionaryCollection FindCollection(Guid a_id) => a_id == Id ? this : All(true).OfType<DicCollection>().FirstOrDefault(c => c.Id == a_id && c.Active);
    public IDictionaryCollection FindCollectionWithInactive(Guid a_id) => a_id == Id ? this : All(true).OfType<DicCollection>().FirstOrDefault(c => c.Id == a_id);
    /// <summary>
    /// Only this collection is ever loaded as a structure, so any other id gives null.
    /// </summary>
    public IDictionaryStructure LoadStructure(Guid a_id) => a_id == Id ? this : null;
  }

  internal sealed class DicCategory : DicCollection, IDictionaryCategory { }

  internal sealed class DicView : DicCollection, IDictionaryView { }

  /// <summary>
  /// The data the dictionary pickers list: a collection's objects with the chosen text, order and kinds.
  /// </summary>
  [Collection("ObjectBuilder")]
  public class DictionaryTests
  {
    private readonly DicCollection m_dictionary = new DicCollection();
    private readonly DicCategory m_cars = new DicCategory { Name = "Cars", Index = 3 };
    private readonly DicElement m_van = new DicElement { Name = "Van", Index = 2 };
    private readonly DicElement m_old = new DicElement { Name = "Cart", Index = 0, Active = false };

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh tree and registers a
    /// new provider for it.
    /// </summary>
    public DictionaryTests()
    {
      m_cars.Children.AddRange(new DicObject[] { m_van, m_old });
      // Tree: Truck (index 1), an element with an empty name shown as B-1 (index 4), and category
      // Cars (index 3) holding Van (index 2) and the inactive Cart (index 0).
      m_dictionary.Children.AddRange(new DicObject[] { new DicElement { Name = "Truck", Index = 1 }, new DicElement { Name = "", DisplayValue = "B-1", Index = 4 }, m_cars });
      ObjectBuilder.RegisterInstance(new DictionaryProvider(m_dictionary));
    }

    /// <summary>
    /// Lists the dictionary from its root and tags each key with its kind, as in Truck:Element.
    /// </summary>
    private List<string> List(DictionaryControlObjectType a_type, SortType a_sort, DictionaryCollectionDisplayMode a_mode = DictionaryCollectionDisplayMode.ShowElements) =>
      new DictionaryControlDataAccess(m_dictionary.Id, m_dictionary.Id)
        .GetDictionaryObjectsForListMode(Guid.Empty, a_mode, a_type, DictionaryObjectDisplayParam.Name, null, a_sort)
        .Select(x => x.Key.Key + ":" + (x.Value == DictionaryControlObjectType.Element ? "Element" : x.Value.ToString())).ToList();

    [Fact]
    public void ListMode_GivesTheActiveElementsByNameFallingBackToTheValue()
    {
      // ShowElements gives only the top-level active elements, and the empty name falls back to
      // B-1, which sorts before Truck. TreeNav also takes Van from inside Cars, and sorting by
      // index gives 1, 2, 4; the inactive Cart with index 0 is left out.
      Assert.Equal(new[] { "B-1:Element", "Truck:Element" }, List(DictionaryControlObjectType.Element, SortType.SortedByName));
      Assert.Equal(new[] { "Truck:Element", "Van:Element", "B-1:Element" }, List(DictionaryControlObjectType.Element, SortType.SortedByIndex, DictionaryCollectionDisplayMode.TreeNav));
    }

    [Fact]
    public void ListMode_AllTagsEachObjectWithItsKind()
    {
      Assert.Equal(new[] { "Truck:Element", "B-1:Element", "Cars:Category" }, List(DictionaryControlObjectType.All, SortType.Normal));
    }

    [Fact]
    public void TreeMode_ShowsAnInactiveObjectOnlyOnTheSelectedPath()
    {
      var data = new DictionaryControlDataAccess(m_dictionary.Id, m_dictionary.Id);
      // The path joins the ids from the category down to the object with a bar, and its last part
      // is the object's own id.
      var path = data.FindDicObjectPathById(Guid.Empty, DictionaryCollectionDisplayMode.TreeNav, m_old.Id);
      Func<string, IEnumerable<string>> tree = a_path => data.GetCollectionObjectsForTreeMode(m_cars.Id, DictionaryObjectDisplayParam.Name, null, a_path, SortType.Normal).Select(x => x.Key.Key);

      Assert.Equal(m_cars.Id + "|" + m_old.Id, path);
      // Given the path, the inactive Cart is listed because it lies on it; without a path only the
      // active Van is.
      Assert.Equal(new[] { "Van", "Cart" }, tree(path));
      Assert.Equal(new[] { "Van" }, tree(null));
      Assert.Equal(m_old.Id, DictionaryControlDataAccess.GetDicObjectIdFromPath(path));
    }

    [Fact]
    public void ComboBox_PassesItsInvalidItemMessageToTheDropDownItRenders()
    {
      var page = new System.Web.UI.Page();
      var combo = new DictionaryComboBoxControl { ID = "cars" };
      combo.InvalidItemMessage = "Not on the list";
      page.Controls.Add(combo);

      // Runs the pre-render pass over the page's control tree without a request, after which the
      // combo box's message is expected on its inner drop-down.
      typeof(System.Web.UI.Control).GetMethod("PreRenderRecursiveInternal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, null);

      Assert.Equal("Not on the list", combo.InnerControl.InvalidItemMessage);
    }

    [Fact]
    public void UnknownStructure_IsRefused()
    {
      // The structure id matches nothing in the registered dictionary, whose LoadStructure gives
      // null for it, and the constructor throws.
      var exception = Assert.Throws<InvalidOperationException>(() => new DictionaryControlDataAccess(Guid.NewGuid(), m_dictionary.Id));
      Assert.NotEmpty(exception.Message);
    }
  }
}
