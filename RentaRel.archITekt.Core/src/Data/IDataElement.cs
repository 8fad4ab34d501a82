namespace RentaRel.archITekt.Core.Data {
  /// <summary>
  /// A data element (a record of a data structure): its fields read and written by path.
  /// </summary>
  public interface IDataElement {
    object Get(string a_path);

    void Set(string a_path, object a_value);

    /// <summary>
    /// The element's id; zero or less while it is not stored.
    /// </summary>
    int Id { get; }

    /// <summary>
    /// What the element is stored as (its table).
    /// </summary>
    object EntityObject { get; }

    /// <summary>
    /// The structure of the element.
    /// </summary>
    IRecordSpec RecordSpec { get; }

    /// <summary>
    /// The id of the dictionary element a record of a dictionary structure stands for; <see cref="System.Guid.Empty"/>
    /// for other elements.
    /// </summary>
    System.Guid GetDictionaryId();
  }
}
