/*
 * Holds what analysis found about one aggregate: its name, its resolved CLR type or raw type text,
 * whether it may be null, a summary, dependency names and error messages.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
  class CSharpAggregateInfo
  {
    public string Name { get; set; }

    public Type AttemptedClrType { get; set; }

    public bool CanBeNull { get; set; }
    /// <summary>
    /// False only when CanBeNull is set and AttemptedClrType is a value type. For example,
    /// CanBeNull with System.Int32 gives false, while CanBeNull with no resolved type gives true.
    /// </summary>
    public bool ValidNullability => CanBeNull == false || AttemptedClrType == null || AttemptedClrType.IsValueType == false;

    public string RawType { get; set; }

    public string DisplayType => AttemptedClrType?.ToString() ?? RawType;
    public string Summary { get; set; }

    public IReadOnlyCollection<string> Dependencies { get; set; } = Array.Empty<string>();
    public IReadOnlyCollection<string> Errors { get; set; } = Array.Empty<string>();
  }
}
