using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Forms.DynamicValues
{
  /// <summary>
  /// A text given as a path in the form's data structure (e.g. the field holding a file's name), read from the record
  /// rather than used as it is.
  /// </summary>
  [Serializable]
  public class DataStructurePathConstantValue : ConstantValue<string>
  {
  }
}
