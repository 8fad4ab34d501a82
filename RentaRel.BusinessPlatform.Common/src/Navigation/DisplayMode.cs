namespace RentaRel.BusinessPlatform.Common.Navigation {
  /// <summary>
  /// The mode an element (form, action) is shown in.
  /// </summary>
  public enum DisplayMode {
    Unspecified,
    Normal,
    ReadOnly,
    Read,
    View,
    Edit,
    EditMode,
    Preview,
    PresentationMode,
    READ_ONLY = ReadOnly,
    /// <summary>The form actions' name of <see cref="ReadOnly"/> (a form switched out of edit).</summary>
    Display = ReadOnly
  }
}
