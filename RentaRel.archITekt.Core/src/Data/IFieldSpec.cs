using System.Collections.Generic;

namespace RentaRel.archITekt.Core.Data {
  /// <summary>
  /// A named object of a data structure: a field or a record.
  /// </summary>
  public interface ISchemaObject {
    string Name { get; }
  }

  /// <summary>
  /// A field of a data structure; an audit field (AuditTypeValue: 2 modified on, 3 modified by) is kept by the
  /// data module itself.
  /// </summary>
  public interface IFieldSpec : ISchemaObject {
    IFieldType Type { get; }

    bool IsAuditType { get; }

    int AuditTypeValue { get; }
  }

  /// <summary>
  /// The type of a field's values.
  /// </summary>
  public interface IFieldType {
    /// <summary>
    /// The .NET type of the values.
    /// </summary>
    System.Type ClrType { get; }

    string ClrTypeName { get; }
  }

  public interface IFieldTypeText : IFieldType {
    long Length { get; }
  }

  public interface IFieldTypeInt : IFieldType {
    /// <summary>
    /// How many bytes a value takes (4 or 8).
    /// </summary>
    int ByteLength { get; }
  }

  public interface IFieldTypeDecimal : IFieldType {
    int Precision { get; }

    int Scale { get; }
  }

  public interface IFieldTypeDateTime : IFieldType {
  }

  /// <summary>
  /// A data element with fields, shaped by its record specification.
  /// </summary>
  public interface IDataComplex : IDataElement {
  }
}

namespace RentaRel.archITekt.Core.Data {
  /// <summary>
  /// Something that holds data elements by position.
  /// </summary>
  public interface IWithDataElement {
    IDataElement this[int a_index] { get; }
  }

  /// <summary>
  /// A list of data elements in a data element.
  /// </summary>
  public interface IDataList : IDataElement, IWithDataElement, IEnumerable<IDataElement> {
    int Count { get; }

    /// <summary>
    /// Adds a new element at the end of the list and gives it.
    /// </summary>
    IDataElement AddNew();

    void Remove(IDataElement a_element);

    void Clear();
  }
}
