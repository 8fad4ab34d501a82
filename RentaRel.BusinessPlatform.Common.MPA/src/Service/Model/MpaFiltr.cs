using System;

namespace RentaRel.BusinessPlatform.Common.MPA.Service.Model
{
  /// <summary>
  /// An address level as the page sends it: its type id, the chosen id or ids and the typed name.
  /// </summary>
  public class MpaFiltr
  {
    public int Id { get; set; }
    public int[] IdArray { get; set; }
    public string Name { get; set; }
    public Guid TypeMpa { get; set; }
  }
}
