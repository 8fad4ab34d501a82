using RentaRel.BusinessPlatform.Common.MPA.Service.Enum;

namespace RentaRel.BusinessPlatform.Common.MPA.Service.Model
{
  /// <summary>
  /// One address item of a level: its id, name, parent and the ids above it (Path, ';'-separated, "0" the root).
  /// </summary>
  public class MpaObject
  {
    public int Id { get; set; }
    public int ParentId { get; set; }
    public string Path { get; set; }
    public string Name { get; set; }
    public PoaAddressType BaseType { get; set; }
  }
}
