using System;
using System.Collections.Generic;

namespace RentaRel.Framework.Dictionaries
{
  /// <summary>
  /// Reaching a dictionary's categories and views through its loader.
  /// </summary>
  public static class DictionaryLoaderExtensions
  {
    /// <summary>
    /// The category of the dictionary with the id; null when the dictionary has no such category.
    /// </summary>
    public static IDictionaryCollection LoadCategory(this IDictionaryLoader a_loader, Guid a_dictionaryId, Guid a_categoryId) =>
      a_loader.LoadStructure(a_dictionaryId)?.FindCollection(a_categoryId) as IDictionaryCategory;

    /// <summary>
    /// The view of the dictionary with the id; null when the dictionary has no such view.
    /// </summary>
    public static IDictionaryCollection LoadView(this IDictionaryLoader a_loader, Guid a_dictionaryId, Guid a_viewId) =>
      a_loader.LoadStructure(a_dictionaryId)?.FindCollection(a_viewId) as IDictionaryView;

    /// <summary>
    /// Every element of the collection, inactive ones too.
    /// </summary>
    public static IEnumerator<IDictionaryElement> GetAllElements(this IDictionaryCollection a_collection, bool a_recursive) =>
      a_collection.GetElementsWithInactive(a_recursive);
  }
}
