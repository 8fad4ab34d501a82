namespace RentaRel.BusinessPlatform.Forms
{
  /// <summary>
  /// Values the forms share.
  /// </summary>
  public static class FormsPredefined
  {
    /// <summary>
    /// What separates the extensions in an uploader's list of allowed file extensions ("pdf;docx", "pdf, docx").
    /// </summary>
    public static readonly char[] ExtensionsSeperator = { ';', ',', ' ' };
  }
}
