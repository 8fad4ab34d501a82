/*
 * Lists the value types an SDO item can have. Each type carries a display name that is looked up
 * by key in the Lang resources.
 */
using System.ComponentModel.DataAnnotations;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.Definition;

public enum SdoType
{
  /// <summary>
  /// When ResourceType is set, Name is a resource key read from a static property of Lang, not
  /// literal display text.
  /// </summary>
  [Display(Name = "SdoTypeString", ResourceType = typeof(Lang))]
  String,

  [Display(Name = "SdoTypeDecimal", ResourceType = typeof(Lang))]
  Decimal,

  [Display(Name = "SdoTypeBoolean", ResourceType = typeof(Lang))]
  Boolean,

  [Display(Name = "SdoTypeDateTime", ResourceType = typeof(Lang))]
  DateTime,

  [Display(Name = "SdoTypeRecord", ResourceType = typeof(Lang))]
  Record,

  [Display(Name = "SdoTypeDouble", ResourceType = typeof(Lang))]
  Double,

  [Display(Name = "SdoTypeLong", ResourceType = typeof(Lang))]
  Long
}
