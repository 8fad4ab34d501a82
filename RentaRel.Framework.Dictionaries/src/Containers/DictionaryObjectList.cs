using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.Dictionaries.Containers
{
  /// <summary>
  /// A list of dictionary objects that can be put in their dictionary order.
  /// </summary>
  public class DictionaryObjectList<T> : List<T> where T : IDictionaryObject
  {
    /// <summary>
    /// Orders the objects by their index; objects of equal index keep their order.
    /// </summary>
    public void SortDictionaryObjects()
    {
      var sorted = this.OrderBy(x => x.Index).ToList();
      Clear();
      AddRange(sorted);
    }
  }
}
