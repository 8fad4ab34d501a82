using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Common.MPA.Service.Model
{
  /// <summary>
  /// One entry of a zip code split into its ids and its names, level by level.
  /// </summary>
  public class ElementsForZip
  {
    public List<string> SplitPath { get; set; }
    public List<string> SplitNamePath { get; set; }
  }
}
