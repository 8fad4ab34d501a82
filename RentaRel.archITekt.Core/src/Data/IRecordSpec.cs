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
  }
}
