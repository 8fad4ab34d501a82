using System;
using System.Collections.Generic;

namespace RentaRel.Framework.Dictionaries
{
  /// <summary>
  /// An entry of a dictionary: an element, a category or a view, with its texts and attributes.
  /// </summary>
  public interface IDictionaryObject
  {
    Guid Id { get; }

    string Name { get; }

    string Description { get; }

    string DisplayValue { get; }

    /// <summary>
    /// The position of the object within its collection.
    /// </summary>
    int Index { get; }

    bool CheckIsActive();

    IEnumerator<IDictionaryAttribute> GetAttributes();
  }

  /// <summary>
  /// A value of an attribute of a dictionary object.
  /// </summary>
  public interface IDictionaryAttribute
  {
    IDictionaryAttributeType AttributeType { get; }

    object AttributeValue { get; }

    string ValueToString();
  }

  /// <summary>
  /// The type of an attribute; its own settings (such as its display name) are attributes too.
  /// </summary>
  public interface IDictionaryAttributeType
  {
    string Name { get; }

    IDictionaryAttribute GetAttributeWithInactive(Guid a_attributeTypeId);
  }

  public interface IDictionaryElement : IDictionaryObject
  {
  }

  /// <summary>
  /// A dictionary object holding others. The plain getters give active objects; the a_includeId forms
  /// also give that one object when inactive; the WithInactive forms give every object.
  /// </summary>
  public interface IDictionaryCollection : IDictionaryObject
  {
    IDictionaryView FindView(Guid a_viewId, bool a_recursive);

    IDictionaryView FindViewWithInactive(Guid a_viewId, bool a_recursive);

    IDictionaryObject FindObjectWithInactive(Guid a_objectId, bool a_recursive);

    IEnumerator<IDictionaryObject> GetObjects(bool a_recursive);

    IEnumerator<IDictionaryElement> GetElements(bool a_recursive);

    IEnumerator<IDictionaryElement> GetElements(bool a_recursive, Guid a_includeId);

    IEnumerator<IDictionaryElement> GetElementsWithInactive(bool a_recursive);

    IEnumerator<IDictionaryCategory> GetCategories(bool a_recursive);

    IEnumerator<IDictionaryCategory> GetCategories(bool a_recursive, Guid a_includeId);

    IEnumerator<IDictionaryCategory> GetCategoriesWithInactive(bool a_recursive);

    IEnumerator<IDictionaryView> GetViews(bool a_recursive);

    IEnumerator<IDictionaryView> GetViews(bool a_recursive, Guid a_includeId);

    IEnumerator<IDictionaryView> GetViewsWithInactive(bool a_recursive);
  }

  public interface IDictionaryCategory : IDictionaryCollection
  {
  }

  public interface IDictionaryView : IDictionaryCollection
  {
  }

  /// <summary>
  /// A whole dictionary: its collections found by id.
  /// </summary>
  public interface IDictionaryStructure
  {
    Guid Id { get; }

    IDictionaryCollection FindCollection(Guid a_collectionId);

    IDictionaryCollection FindCollectionWithInactive(Guid a_collectionId);
  }

  /// <summary>
  /// Loads dictionary structures from where the host keeps them.
  /// </summary>
  public interface IDictionaryLoader
  {
    IDictionaryStructure LoadStructure(Guid a_structureId);
  }

  /// <summary>
  /// Gives the dictionary loader the host registered.
  /// </summary>
  public class DictionaryProvider
  {
    private readonly IDictionaryLoader m_loader;

    public DictionaryProvider(IDictionaryLoader a_loader)
    {
      m_loader = a_loader;
    }

    public virtual IDictionaryLoader GetLoader() => m_loader;
  }

  /// <summary>
  /// Ids of the predefined attributes.
  /// </summary>
  public static class DicPredefined
  {
    /// <summary>
    /// The display name of an attribute type.
    /// </summary>
    public static readonly Guid DII_DOT_NAME = new Guid("00000000-0000-0000-0000-000000000001");
  }
}
