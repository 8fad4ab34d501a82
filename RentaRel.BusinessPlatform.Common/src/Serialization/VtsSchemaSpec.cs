using System;
using VTS2.Base.Data;
using VTS2.Base.Data.Map;

namespace RentaRel.BusinessPlatform.Common.Serialization
{
  /// <summary>
  /// A data structure declared in a definition, kept as stored.
  /// </summary>
  [Serializable]
  public class VtsSchemaSpec
  {
    public SchemaSpec WrappedSchemaSpec { get; set; }
  }

  /// <summary>
  /// A mapping declared in a definition, kept as stored.
  /// </summary>
  [Serializable]
  public partial class VtsSchemaMapInPlace
  {
    public SchemaMapInPlace WrappedMap { get; set; }
  }
}
