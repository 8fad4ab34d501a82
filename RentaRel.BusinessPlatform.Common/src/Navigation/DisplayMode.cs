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
    READ_ONLY = ReadOnly
  }
}
