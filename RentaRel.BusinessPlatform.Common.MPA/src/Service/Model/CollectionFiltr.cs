using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Common.MPA.Service.Model
{
  /// <summary>
  /// The address items of every level gathered from the entries of a zip code.
  /// </summary>
  public class CollectionFiltr
  {
    public List<MpaObject> Filtr { get; } = new List<MpaObject>();
  }
}
