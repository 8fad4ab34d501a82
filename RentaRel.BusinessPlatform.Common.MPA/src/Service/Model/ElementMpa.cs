using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.MPA.Service.Enum;

namespace RentaRel.BusinessPlatform.Common.MPA.Service.Model
{
  /// <summary>
  /// One address level as an address control shows it: the chosen item and the items to choose from.
  /// </summary>
  public class ElementMpa
  {
    public int Id { get; set; }
    public string IdPath { get; set; }
    public string IdPathParent { get; set; }
    public string SelectIdPath { get; set; }
    public string Name { get; set; }
    public List<MpaObject> Elements { get; set; }
    public PoaAddressType TypeElement { get; set; }
    public bool IsCollection { get; set; }
    public bool IsComplete { get; set; }
    public bool IsCheck { get; set; }
    public bool AlternativeObject { get; set; }
  }
}
