// Stands in for VTS2.Base.Data.Types, the VTS2 engine's field data types.
using System;
using System.Globalization;

namespace VTS2.Base.Data.Types {
  /// <summary>
  /// A VTS2 field type: the .NET type of its values and the conversions into it.
  /// </summary>
  [Serializable]
  public abstract partial class Vts2Type {
    /// <summary>
    /// Gets the .NET type of the values.
    /// </summary>
    public abstract Type DotNetType { get; }

    /// <summary>
    /// Null when values of <paramref name="a_other"/> can be stored in this type; else the reason
    /// why not (empty when there is nothing more to say).
    /// </summary>
    public virtual string IsAssignableFrom(Vts2Type a_other) {
      if (a_other == null || a_other.GetType() == GetType()) {
        return null;
      }
      return string.Empty;
    }

    /// <summary>
    /// Converts a value to this type; null stays null.
    /// </summary>
    public virtual object Convert(object a_value) {
      if (a_value == null || a_value is DBNull) {
        return null;
      }
      if (DotNetType.IsInstanceOfType(a_value)) {
        return a_value;
      }
      if (a_value is string text) {
        return Parse(text);
      }
      return System.Convert.ChangeType(a_value, DotNetType, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads a value from text written with the invariant culture; a blank text is null.
    /// </summary>
    public virtual object Parse(string a_text) {
      if (string.IsNullOrWhiteSpace(a_text)) {
        return null;
      }
      return System.Convert.ChangeType(a_text, DotNetType, CultureInfo.InvariantCulture);
    }

    public override string ToString() => GetType().Name.Substring(4);

    public override bool Equals(object a_obj) => a_obj != null && a_obj.GetType() == GetType();

    public override int GetHashCode() => GetType().GetHashCode();
  }

  /// <summary>
  /// Text.
  /// </summary>
  [Serializable]
  public partial class Vts2String : Vts2TypeScalar {
    /// <summary>
    /// A text type without a length limit.
    /// </summary>
    public static readonly Vts2String InstanceUnknownSize = new Vts2String();

    public override Type DotNetType => typeof(string);

    public override object Convert(object a_value) {
      if (a_value == null || a_value is DBNull) {
        return null;
      }
      return a_value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : a_value.ToString();
    }

    public override object Parse(string a_text) => a_text;

    /// <summary>
    /// Any value can be written as text.
    /// </summary>
    public override string IsAssignableFrom(Vts2Type a_other) => null;
  }

  /// <summary>
  /// A yes/no value.
  /// </summary>
  [Serializable]
  public partial class Vts2Boolean : Vts2TypeScalar {
    public override Type DotNetType => typeof(bool);
  }

  /// <summary>
  /// A decimal number with a precision and scale.
  /// </summary>
  [Serializable]
  public partial class Vts2Decimal : Vts2TypeScalar {
    public Vts2Decimal() : this(18, 6) { }

    public Vts2Decimal(int a_precision, int a_scale) {
      Precision = a_precision;
      Scale = a_scale;
    }

    public int Precision { get; set; }

    public int Scale { get; set; }

    public override Type DotNetType => typeof(decimal);

    /// <summary>
    /// Whole and decimal numbers fit.
    /// </summary>
    public override string IsAssignableFrom(Vts2Type a_other) {
      return a_other is Vts2Decimal || a_other is Vts2Long || a_other == null ? null : string.Empty;
    }
  }

  /// <summary>
  /// A floating point number.
  /// </summary>
  [Serializable]
  public partial class Vts2Double : Vts2TypeScalar {
    public override Type DotNetType => typeof(double);

    /// <summary>
    /// Every number fits.
    /// </summary>
    public override string IsAssignableFrom(Vts2Type a_other) {
      return a_other is Vts2Double || a_other is Vts2Decimal || a_other is Vts2Long || a_other == null ? null : string.Empty;
    }
  }

  /// <summary>
  /// A whole number.
  /// </summary>
  [Serializable]
  public partial class Vts2Long : Vts2TypeScalar {
    public override Type DotNetType => typeof(long);
  }

  /// <summary>
  /// A date and time.
  /// </summary>
  [Serializable]
  public partial class Vts2DateTime : Vts2TypeScalar {
    /// <summary>
    /// The shared instance.
    /// </summary>
    public static readonly Vts2DateTime Sm_onlyInstance = new Vts2DateTime();

    public override Type DotNetType => typeof(DateTime);
  }

  /// <summary>
  /// A unique identifier.
  /// </summary>
  [Serializable]
  public partial class Vts2Guid : Vts2TypeScalar {
    public override Type DotNetType => typeof(Guid);

    public override object Parse(string a_text) => string.IsNullOrWhiteSpace(a_text) ? (object)null : Guid.Parse(a_text);
  }

  /// <summary>
  /// A VTS2 type with its nullability.
  /// </summary>
  public class Vts2TypeInfo {
    public Vts2TypeInfo(Vts2Type a_vtsType, bool a_mandatory) {
      VtsType = a_vtsType;
      Mandatory = a_mandatory;
    }

    /// <summary>
    /// Gets the type.
    /// </summary>
    public Vts2Type VtsType { get; }

    /// <summary>
    /// Gets whether a value is always present.
    /// </summary>
    public bool Mandatory { get; }

    public override string ToString() => VtsType + (Mandatory ? string.Empty : "?");
  }
}
