namespace RentaRel.BusinessPlatform.Common.MPA.Service.Enum
{
  /// <summary>
  /// The levels of a postal address, from the widest to the narrowest; the zip code is the unnamed level.
  /// </summary>
  public enum PoaAddressType
  {
    UnknowName,
    ProvinceName,
    CountyName,
    BuildingGroupName,
    LocalityName,
    StreetName
  }
}
