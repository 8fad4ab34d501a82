using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.Framework;
using RentaRel.Framework.Dictionaries;
using RentaRel.VersionServer;
using VTS2.Base.Data;
using VTS2.Profiles.VBP.Data;

namespace RentaRel.BusinessPlatform.DictionaryProvider
{
  /// <summary>
  /// The dictionaries a form's fields are bound to (by data structure version and data source), and their elements,
  /// read once per form.
  /// </summary>
  public class DictionaryViewCache
  {
    private readonly Dictionary<string, Tuple<Guid, Guid>> m_bindings = new Dictionary<string, Tuple<Guid, Guid>>();

    /// <summary>
    /// The dictionary structure and collection the field <paramref name="a_dataSource"/> (dotted, from the entity) of
    /// the data structure <paramref name="a_version"/> is bound to: the navigation property of the record it leads to;
    /// empty ids when it is bound to none.
    /// </summary>
    public void GetDictStructureAndCollectionId(Guid a_version, string a_dataSource, out Guid a_structure, out Guid a_collection)
    {
      var key = a_version + "|" + a_dataSource;
      if (!m_bindings.TryGetValue(key, out var binding))
      {
        var root = ObjectBuilder.GetInstance<IVersionServerService>().GetValidContent<VtsSchemaSpec>(new VersionId(a_version))?.WrappedSchemaSpec?.RootRecord;
        var names = (a_dataSource ?? string.Empty).Split(VtsPathWrapper.Separators, StringSplitOptions.RemoveEmptyEntries).ToList();
        if (root != null && names.Count > 0 && names[0] == root.Name)
          names.RemoveAt(0);
        var target = root?.TryResolveElement(new SchemaPath(names));
        var nav = ((target as RecordSpec) ?? target?.ParentRecord)?.GetAnnotation<AEdmxRec>()?.NavProperty;
        binding = Tuple.Create(nav?.DictionaryStructureId ?? Guid.Empty, nav?.DictionaryCollectionId ?? Guid.Empty);
        m_bindings[key] = binding;
      }
      a_structure = binding.Item1;
      a_collection = binding.Item2;
    }

    /// <summary>
    /// The active elements of the field's dictionary collection (of its categories too), as texts and ids.
    /// </summary>
    public List<KeyValuePair<string, Guid>> GetFlatDictionaryElements(Guid a_version, string a_dataSource, DictionaryDisplayType a_displayType, string a_displayAttributes)
    {
      return Items(Collection(a_version, a_dataSource, out _)?.GetElements(true), a_displayType, a_displayAttributes);
    }

    /// <summary>
    /// As <see cref="GetFlatDictionaryElements"/>; with <paramref name="a_collapsedCategories"/> the categories of the
    /// collection stand for their elements.
    /// </summary>
    public List<KeyValuePair<string, Guid>> GetDictionaryElements(Guid a_version, string a_dataSource, bool a_collapsedCategories, DictionaryDisplayType a_displayType, string a_displayAttributes)
    {
      var collection = Collection(a_version, a_dataSource, out _);
      if (!a_collapsedCategories || collection == null)
        return GetFlatDictionaryElements(a_version, a_dataSource, a_displayType, a_displayAttributes);
      return Items(collection.GetCategories(false), a_displayType, a_displayAttributes)
        .Concat(Items(collection.GetElements(false), a_displayType, a_displayAttributes)).ToList();
    }

    /// <summary>
    /// The active elements of the view <paramref name="a_view"/> of the field's dictionary.
    /// </summary>
    public List<KeyValuePair<string, Guid>> GetDictionaryElementsFromView(Guid a_version, string a_dataSource, Guid a_view, DictionaryDisplayType a_displayType, string a_displayAttributes)
    {
      var collection = Collection(a_version, a_dataSource, out var structure);
      return Items(structure?.FindCollection(a_view)?.GetElements(true) ?? collection?.FindView(a_view, true)?.GetElements(true), a_displayType, a_displayAttributes);
    }

    /// <summary>
    /// Whether <paramref name="a_id"/> is no element of the field's dictionary (a category, the collection, or none).
    /// </summary>
    public bool CheckIfCategory(Guid a_version, string a_dataSource, Guid a_id)
    {
      return a_id == Guid.Empty || !(Collection(a_version, a_dataSource, out _)?.FindObjectWithInactive(a_id, true) is IDictionaryElement);
    }

    /// <summary>
    /// The category of the field's dictionary holding the element <paramref name="a_elementId"/>; empty when none does.
    /// </summary>
    public Guid GetCategoryIdByElId(Guid a_version, string a_dataSource, Guid a_elementId)
    {
      var categories = Collection(a_version, a_dataSource, out _)?.GetCategoriesWithInactive(true);
      while (categories != null && categories.MoveNext())
        if (categories.Current.FindObjectWithInactive(a_elementId, false) is IDictionaryElement)
          return categories.Current.Id;
      return Guid.Empty;
    }

    private IDictionaryCollection Collection(Guid a_version, string a_dataSource, out IDictionaryStructure a_structure)
    {
      GetDictStructureAndCollectionId(a_version, a_dataSource, out var structureId, out var collectionId);
      a_structure = structureId == Guid.Empty ? null : ObjectBuilder.GetInstance<Framework.Dictionaries.DictionaryProvider>()?.GetLoader().LoadStructure(structureId);
      return a_structure?.FindCollection(collectionId);
    }

    private static List<KeyValuePair<string, Guid>> Items<T>(IEnumerator<T> a_objects, DictionaryDisplayType a_displayType, string a_displayAttributes) where T : IDictionaryObject
    {
      var items = new List<KeyValuePair<string, Guid>>();
      while (a_objects != null && a_objects.MoveNext())
        if (a_objects.Current.CheckIsActive())
          items.Add(new KeyValuePair<string, Guid>(Text(a_objects.Current, a_displayType, a_displayAttributes), a_objects.Current.Id));
      return items;
    }

    /// <summary>
    /// The value alone, or with the element's name; named attributes (separated by ';') follow it.
    /// </summary>
    private static string Text(IDictionaryObject a_object, DictionaryDisplayType a_displayType, string a_displayAttributes)
    {
      var text = a_displayType == DictionaryDisplayType.ONLY_VALUE ? a_object.DisplayValue : a_object.Name + " - " + a_object.DisplayValue;
      var names = (a_displayAttributes ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
      var values = new List<string>();
      using (var attributes = a_object.GetAttributes())
        while (attributes != null && attributes.MoveNext())
          if (names.Contains(attributes.Current.AttributeType.Name))
            values.Add(attributes.Current.ValueToString());
      return values.Count == 0 ? text : text + " " + string.Join(" ", values);
    }
  }
}
