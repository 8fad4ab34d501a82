using System.Collections.Generic;

namespace RentaRel.archITekt.Core.Data {
  /// <summary>
  /// The structure (record specification) of a data element.
  /// </summary>
  public interface IRecordSpec {
    /// <summary>
    /// The fields of the record.
    /// </summary>
    IEnumerable<IFieldSpec> ChildFields { get; }

    /// <summary>
    /// The field or record at the path; null when there is none.
    /// </summary>
    ISchemaObject GetStructObject(string a_path);

    /// <summary>
    /// Whether the records are the elements of a dictionary.
    /// </summary>
    bool IsDictionary { get; }
  }

  /// <summary>
  /// The structure of elements kept in a data structure (version) of the data module.
  /// </summary>
  public interface IStructureRecordSpec {
    /// <summary>
    /// Gets the id of the data structure version; empty when the record is kept in none.
    /// </summary>
    System.Guid StructureVersionId { get; }
  }
}
