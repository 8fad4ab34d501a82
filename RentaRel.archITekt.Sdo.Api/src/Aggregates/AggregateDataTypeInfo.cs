using System;

namespace RentaRel.archITekt.Sdo.Api.Aggregates {
  /// <summary>
  /// An aggregate data type with its nullability. Written as the type name, followed by "?" when
  /// the value may be missing (e.g. "Decimal?").
  /// </summary>
  public struct AggregateDataTypeInfo : IEquatable<AggregateDataTypeInfo> {
    /// <summary>
    /// An optional string.
    /// </summary>
    public static readonly AggregateDataTypeInfo NonMandatoryString = new AggregateDataTypeInfo(AggregateDataType.String, false);

    /// <summary>
    /// Creates the info for <paramref name="a_type"/>.
    /// </summary>
    public AggregateDataTypeInfo(AggregateDataType a_type, bool a_mandatory) {
      Type = a_type;
      Mandatory = a_mandatory;
    }

    /// <summary>
    /// Gets the data type.
    /// </summary>
    public AggregateDataType Type { get; }

    /// <summary>
    /// Gets whether a value is always present.
    /// </summary>
    public bool Mandatory { get; }

    /// <summary>
    /// Reads the text written by <see cref="ToString"/>; a blank text gives an optional string.
    /// </summary>
    public static AggregateDataTypeInfo Parse(string a_text) {
      if (string.IsNullOrWhiteSpace(a_text)) {
        return NonMandatoryString;
      }
      var text = a_text.Trim();
      var mandatory = !text.EndsWith("?", StringComparison.Ordinal);
      var name = mandatory ? text : text.Substring(0, text.Length - 1);
      AggregateDataType type;
      if (!Enum.TryParse(name, true, out type)) {
        throw new FormatException("Unknown aggregate data type '" + a_text + "'.");
      }
      return new AggregateDataTypeInfo(type, mandatory);
    }

    /// <summary>
    /// Maps a .NET type to an aggregate type; null when the type has no aggregate equivalent.
    /// A <see cref="Nullable{T}"/> is unwrapped.
    /// </summary>
    public static AggregateDataTypeInfo? FromNetOrDefault(Type a_type, bool a_mandatory) {
      var type = Nullable.GetUnderlyingType(a_type) ?? a_type;
      AggregateDataType result;
      if (type == typeof(string)) {
        result = AggregateDataType.String;
      } else if (type == typeof(bool)) {
        result = AggregateDataType.Boolean;
      } else if (type == typeof(decimal)) {
        result = AggregateDataType.Decimal;
      } else if (type == typeof(long) || type == typeof(int)) {
        result = AggregateDataType.Long;
      } else if (type == typeof(double) || type == typeof(float)) {
        result = AggregateDataType.Double;
      } else if (type == typeof(DateTime)) {
        result = AggregateDataType.DateTime;
      } else if (type == typeof(Guid)) {
        result = AggregateDataType.Guid;
      } else {
        return null;
      }
      return new AggregateDataTypeInfo(result, a_mandatory);
    }

    /// <summary>
    /// Whether a value of <paramref name="a_other"/> can be kept in this type: the same kind of
    /// value (older type names count as their current ones), and an optional type takes
    /// mandatory values but not the other way round.
    /// </summary>
    public bool IsAssignableFrom(AggregateDataTypeInfo a_other) {
      return Canonical(Type) == Canonical(a_other.Type) && (!Mandatory || a_other.Mandatory);
    }

    /// <summary>
    /// The .NET type of the values; value types are nullable when the value is optional.
    /// </summary>
    public Type ToNetType() {
      Type type;
      switch (Canonical(Type)) {
        case AggregateDataType.Boolean: type = typeof(bool); break;
        case AggregateDataType.Decimal: type = typeof(decimal); break;
        case AggregateDataType.Long: type = typeof(long); break;
        case AggregateDataType.Double: type = typeof(double); break;
        case AggregateDataType.DateTime: type = typeof(DateTime); break;
        case AggregateDataType.Guid: type = typeof(Guid); break;
        default: return typeof(string);
      }
      return Mandatory ? type : typeof(Nullable<>).MakeGenericType(type);
    }

    private static AggregateDataType Canonical(AggregateDataType a_type) {
      switch (a_type) {
        case AggregateDataType.Bool: return AggregateDataType.Boolean;
        case AggregateDataType.Integer: return AggregateDataType.Long;
        case AggregateDataType.Float: return AggregateDataType.Double;
        case AggregateDataType.Varchar: return AggregateDataType.String;
        case AggregateDataType.Date: return AggregateDataType.DateTime;
        default: return a_type;
      }
    }

    public bool Equals(AggregateDataTypeInfo a_other) => Type == a_other.Type && Mandatory == a_other.Mandatory;

    public override bool Equals(object a_obj) => a_obj is AggregateDataTypeInfo other && Equals(other);

    public override int GetHashCode() => ((int)Type * 2) + (Mandatory ? 1 : 0);

    public static bool operator ==(AggregateDataTypeInfo a_left, AggregateDataTypeInfo a_right) => a_left.Equals(a_right);

    public static bool operator !=(AggregateDataTypeInfo a_left, AggregateDataTypeInfo a_right) => !a_left.Equals(a_right);

    public override string ToString() => Mandatory ? Type.ToString() : Type + "?";
  }
}
