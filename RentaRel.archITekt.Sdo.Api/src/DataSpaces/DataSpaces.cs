using System;
using System.Collections.Generic;

namespace RentaRel.archITekt.Sdo.Api.DataSpaces {
  /// <summary>
  /// A path in a data space schema.
  /// </summary>
  public interface ISdoSchemaPath {
    /// <summary>
    /// Gets the path text.
    /// </summary>
    string Path { get; }
  }

  /// <summary>
  /// A record or field of a data space schema.
  /// </summary>
  public interface ISdoSchemaElement {
    /// <summary>
    /// Gets the name.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets whether a value is always present.
    /// </summary>
    bool Mandatory { get; }

    /// <summary>
    /// Gets whether the element is an internal, technical one.
    /// </summary>
    bool IsInternal { get; }

    /// <summary>
    /// Gets the position within the parent record.
    /// </summary>
    int Idx { get; }

    /// <summary>
    /// Gets the path from the schema root.
    /// </summary>
    ISdoSchemaPath PathFromRoot();
  }

  /// <summary>
  /// A field of a data space schema.
  /// </summary>
  public interface ISdoSchemaField : ISdoSchemaElement {
    /// <summary>
    /// Gets the .NET type of the values.
    /// </summary>
    Type FieldType { get; }
  }

  /// <summary>
  /// A record of a data space schema.
  /// </summary>
  public interface ISdoSchemaRecord : ISdoSchemaElement {
    /// <summary>
    /// Gets whether the record repeats.
    /// </summary>
    bool Multiple { get; }

    /// <summary>
    /// Gets the child records.
    /// </summary>
    ISdoSchemaCollection<ISdoSchemaRecord> ChildRecords { get; }

    /// <summary>
    /// Gets the fields.
    /// </summary>
    ISdoSchemaCollection<ISdoSchemaField> Fields { get; }
  }

  /// <summary>
  /// Schema elements by position and by name.
  /// </summary>
  public interface ISdoSchemaCollection<T> : IEnumerable<T> where T : ISdoSchemaElement {
    /// <summary>
    /// Gets the element at <paramref name="a_index"/>.
    /// </summary>
    T this[int a_index] { get; }

    /// <summary>
    /// Gets the element named <paramref name="a_name"/>; default when there is none.
    /// </summary>
    T this[string a_name] { get; }

    /// <summary>
    /// Removes the element at <paramref name="a_index"/>.
    /// </summary>
    void RemoveAt(int a_index);
  }

  /// <summary>
  /// A data space as plug-ins see it.
  /// </summary>
  public interface ISdoDataSpace {
    /// <summary>
    /// Gets the name.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the root record; null when the space has no schema.
    /// </summary>
    ISdoSchemaRecord RootRecord { get; }

    /// <summary>
    /// Resolves a record path; null when it leads to no record.
    /// </summary>
    ISdoSchemaElement Resolve(ISdoSchemaPath a_path);

    /// <summary>
    /// Raised when the schema changes.
    /// </summary>
    event EventHandler Changed;
  }

  /// <summary>
  /// Finds the data space a storage folder belongs to.
  /// </summary>
  public interface ISdoDataSpaceProvider {
    /// <summary>
    /// Gets the data space of a folder.
    /// </summary>
    ISdoDataSpace GetDataSpace(string a_directory);

    /// <summary>
    /// Gets the name of the data space of a path.
    /// </summary>
    string GetDataSpaceName(string a_path);
  }
}
