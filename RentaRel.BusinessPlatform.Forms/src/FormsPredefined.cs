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

    /// <summary>
    /// The Kendo number format of each named number format of a decimal field.
    /// </summary>
    public static readonly System.Collections.Generic.Dictionary<Enums.KendoFormats, string> KendoFormatMappings =
      new System.Collections.Generic.Dictionary<Enums.KendoFormats, string> { { Enums.KendoFormats.Builtin, "n" } };
  }
}
