using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Common.MPA.Service.Enum;

namespace RentaRel.BusinessPlatform.Common.MPA.Service.Utils
{
  /// <summary>
  /// Converts between the address registry's type ids and the address levels.
  /// </summary>
  public static class ConvertMpaObject
  {
    private static readonly Dictionary<PoaAddressType, Guid> Sm_types = new Dictionary<PoaAddressType, Guid>
    {
      { PoaAddressType.UnknowName, Guid.Empty },
      { PoaAddressType.ProvinceName, new Guid("5b0f6a31-2c4e-4a8e-9d1a-0c6f1e2a7b01") },
      { PoaAddressType.CountyName, new Guid("5b0f6a31-2c4e-4a8e-9d1a-0c6f1e2a7b02") },
      { PoaAddressType.BuildingGroupName, new Guid("5b0f6a31-2c4e-4a8e-9d1a-0c6f1e2a7b03") },
      { PoaAddressType.LocalityName, new Guid("5b0f6a31-2c4e-4a8e-9d1a-0c6f1e2a7b04") },
      { PoaAddressType.StreetName, new Guid("5b0f6a31-2c4e-4a8e-9d1a-0c6f1e2a7b05") }
    };

    /// <summary>
    /// The level of a type id; an id of no level (the zip code's) gives <see cref="PoaAddressType.UnknowName"/>.
    /// </summary>
    public static PoaAddressType GetPoaAddresTypeFromGuid(this Guid a_type)
    {
      return Sm_types.FirstOrDefault(t => t.Value == a_type).Key;
    }

    public static Guid GetGuidFromPoaAddresType(PoaAddressType a_type)
    {
      return Sm_types[a_type];
    }
  }
}
