namespace RentaRel.BusinessPlatform.Common.ControlInterfaces {
  /// <summary>
  /// The kind of a dialog box, which decides its icon and buttons.
  /// </summary>
  public enum DialogType {
    Standard,
    Info,
    Information = Info,
    Warning,
    Question,
    Confirmation,

    /// <summary>
    /// A confirmation without the cancel button.
    /// </summary>
    ConfirmationHiddenCancel,

    /// <summary>
    /// A message with only the OK button.
    /// </summary>
    OK
  }
}
