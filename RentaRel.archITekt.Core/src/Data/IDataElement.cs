namespace RentaRel.archITekt.Core.Data {
  /// <summary>
  /// A data element (record) of a data structure.
  /// </summary>
  public interface IDataElement {
    /// <summary>
    /// Gets the value of the field at the path (field names joined with dots).
    /// </summary>
    object Get(string a_path);
  }
}
