using System;
using System.Globalization;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.DictionaryProvider
{
  /// <summary>
  /// Dictionary elements by their ids, through the dictionary provider's loader.
  /// </summary>
  public static class DictionaryHelper
  {
    /// <summary>
    /// The element with the id <paramref name="a_elementId"/>; null when the loader cannot find elements by id alone
    /// (<see cref="Framework.Dictionaries.IDictionaryElementLoader"/>) or none has it.
    /// </summary>
    public static Framework.Dictionaries.IDictionaryElement LoadDictionaryElement(Guid a_elementId)
    {
      var loader = ObjectBuilder.GetInstance<Framework.Dictionaries.DictionaryProvider>()?.GetLoader() as Framework.Dictionaries.IDictionaryElementLoader;
      return loader?.LoadElement(a_elementId);
    }
  }

  /// <summary>
  /// Reads dictionary items for messages.
  /// </summary>
  public class DictionaryDataAccess
  {
    /// <summary>
    /// The name of the item <paramref name="a_itemId"/>; empty when it is not found.
    /// </summary>
    public string GetDictionaryItemName(Guid a_itemId) => DictionaryHelper.LoadDictionaryElement(a_itemId)?.Name ?? string.Empty;
  }

  /// <summary>
  /// Dictionary item texts in the user's language.
  /// </summary>
  public static class DictionaryLacalizationHelper
  {
    /// <summary>
    /// The item's attribute named after the current UI language (e.g. "en", then "en-GB"), else <paramref name="a_text"/>.
    /// </summary>
    public static string TryLocalizeDictinonaryItem(Guid a_structureId, Guid a_itemId, string a_text)
    {
      var structure = a_structureId == Guid.Empty ? null : ObjectBuilder.GetInstance<Framework.Dictionaries.DictionaryProvider>()?.GetLoader().LoadStructure(a_structureId);
      var item = structure == null ? null : FindItem(structure, a_itemId);
      if (item == null)
        return a_text;
      var culture = CultureInfo.CurrentUICulture;
      using (var attributes = item.GetAttributes())
        while (attributes != null && attributes.MoveNext())
        {
          var name = attributes.Current.AttributeType.Name;
          if (string.Equals(name, culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase) || string.Equals(name, culture.Name, StringComparison.OrdinalIgnoreCase))
            return attributes.Current.ValueToString();
        }
      return a_text;
    }

    private static Framework.Dictionaries.IDictionaryObject FindItem(Framework.Dictionaries.IDictionaryStructure a_structure, Guid a_itemId)
    {
      var root = a_structure.FindCollectionWithInactive(a_structure.Id);
      return root?.FindObjectWithInactive(a_itemId, true);
    }
  }
}
