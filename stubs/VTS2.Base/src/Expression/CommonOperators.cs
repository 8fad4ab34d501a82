// Stands in for the VTS2 engine's common formula functions (arithmetic, aggregation, record functions).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace VTS2.Base.Expression.CustomCode {
  /// <summary>
  /// Arithmetic and text functions.
  /// </summary>
  public class CommonArithOperators {
    public decimal? Round(decimal? a_value, long a_digits) => a_value.HasValue ? Math.Round(a_value.Value, (int)a_digits, MidpointRounding.AwayFromZero) : (decimal?)null;

    public decimal? Abs(decimal? a_value) => a_value.HasValue ? Math.Abs(a_value.Value) : (decimal?)null;

    public decimal? Min(decimal? a_left, decimal? a_right) => a_left.HasValue && a_right.HasValue ? Math.Min(a_left.Value, a_right.Value) : (decimal?)null;

    public decimal? Max(decimal? a_left, decimal? a_right) => a_left.HasValue && a_right.HasValue ? Math.Max(a_left.Value, a_right.Value) : (decimal?)null;

    public string Upper(string a_text) => a_text?.ToUpperInvariant();

    public string Lower(string a_text) => a_text?.ToLowerInvariant();

    public long? Len(string a_text) => a_text?.Length;

    public string Str(object a_value) => a_value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : a_value?.ToString();
  }

  /// <summary>
  /// Functions over all values a path stands for.
  /// </summary>
  public class CommonAggregationOperators {
    /// <summary>
    /// The shared instance.
    /// </summary>
    public static readonly CommonAggregationOperators I = new CommonAggregationOperators();

    public decimal Sum(IEnumerable<object> a_values) => a_values.Where(i => i != null).Sum(i => Convert.ToDecimal(i, CultureInfo.InvariantCulture));

    public long Count(IEnumerable<object> a_values) => a_values.LongCount(i => i != null);
  }

  /// <summary>
  /// Functions about records.
  /// </summary>
  public class CommonRecordOperators {
    /// <summary>
    /// The shared instance.
    /// </summary>
    public static readonly CommonRecordOperators I = new CommonRecordOperators();

    public bool Exists(IEnumerable<object> a_records) => a_records.Any(i => i != null);
  }
}
