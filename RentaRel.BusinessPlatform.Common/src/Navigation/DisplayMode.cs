namespace RentaRel.BusinessPlatform.Common.Navigation {
  /// <summary>
  /// The mode an element (form, action) is shown in: links write and read Normal, ReadOnly and Preview (a link without
  /// a mode is Normal); the forms', lists' and buttons' names for the same mode are aliases of these values. Declared in
  /// rising order with Normal and ReadOnly where Enum.ToString's binary search over equal values lands, so links print them.
  /// </summary>
  public enum DisplayMode {
    Unspecified = 0,
    Edit = 0,
    Normal = 0,
    EditMode = 0,
    READ_ONLY = 1,
    ReadOnly = 1,
    /// <summary>The form actions' name of <see cref="ReadOnly"/> (a form switched out of edit).</summary>
    Display = 1,
    Read = 1,
    View = 1,
    PresentationMode = 1,
    Preview = 2
  }
}
