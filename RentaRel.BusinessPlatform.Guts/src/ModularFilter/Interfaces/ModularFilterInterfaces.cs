namespace RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces {
  /// <summary>
  /// What a filter (or a data loader) reads the parent element it filters for from.
  /// </summary>
  public interface IFilterParent {
    object ParentId { get; set; }

    object ParentVersionId { get; set; }
  }

  /// <summary>
  /// The list control a filter controller fills.
  /// </summary>
  public interface IFilterList {
  }

  /// <summary>
  /// What loads a filtered list's records.
  /// </summary>
  public interface IDataLoader {
    /// <summary>
    /// Gets or sets whether the records are read one page at a time.
    /// </summary>
    bool Paging { get; set; }

    /// <summary>
    /// Gets or sets whether repeated records are read once.
    /// </summary>
    bool UseDistinct { get; set; }

    /// <summary>
    /// Gets the column that identifies a record.
    /// </summary>
    string PrimaryKey { get; }
  }
}
