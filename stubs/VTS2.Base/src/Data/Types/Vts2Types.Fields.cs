// Stands in for VTS2.Base.Data.Types: the VTS2 field types as the platform's field types (archITekt.Core.Data).
using System;
using RentaRel.archITekt.Core.Data;

namespace VTS2.Base.Data.Types {
  public abstract partial class Vts2Type : IFieldType {
    public Type ClrType => DotNetType;

    public string ClrTypeName => DotNetType.Name;

    /// <summary>
    /// <paramref name="a_value"/> as a value of this type (text is parsed).
    /// </summary>
    public object GetVtsTypedObject(object a_value) => Convert(a_value);

    /// <summary>
    /// <paramref name="a_value"/> as the platform's data structures keep values of this type (binary data as bytes).
    /// </summary>
    public object GetMetadataCompliantTypedObject(object a_value) {
      var value = Convert(a_value);
      return value is Vts2BinaryInstance binary ? binary.Value : value;
    }
  }

  /// <summary>
  /// A type of single values (not records or lists).
  /// </summary>
  [Serializable]
  public abstract class Vts2TypeScalar : Vts2Type {
  }

  public partial class Vts2Long : IFieldTypeInt {
    public int ByteLength => sizeof(long);
  }

  public partial class Vts2Decimal : IFieldTypeDecimal {
  }

  public partial class Vts2DateTime : IFieldTypeDateTime {
  }
}

namespace VTS2.Base.Data.Types {
  /// <summary>
  /// Binary data (a file's content): its values are <see cref="Vts2BinaryInstance"/>s.
  /// </summary>
  [Serializable]
  public class Vts2Binary : Vts2TypeScalar {
    public override Type DotNetType => typeof(Vts2BinaryInstance);

    public override object Convert(object a_value) => a_value is byte[] bytes ? new Vts2BinaryInstance(bytes) : base.Convert(a_value);

    public override object Parse(string a_text) => string.IsNullOrEmpty(a_text) ? null : new Vts2BinaryInstance(System.Convert.FromBase64String(a_text));
  }

  /// <summary>
  /// A value of binary data.
  /// </summary>
  [Serializable]
  public class Vts2BinaryInstance {
    public Vts2BinaryInstance(byte[] a_value) {
      Value = a_value;
    }

    public byte[] Value { get; }

    public int Length => Value?.Length ?? 0;
  }
}
