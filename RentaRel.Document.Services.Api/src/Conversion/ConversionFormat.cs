namespace RentaRel.Document.Services.Api.Conversion
{
    /// <summary>
    /// The formats a document can be converted to.
    /// </summary>
    public enum ConversionFormat
    {
        /// <summary>Portable Document Format.</summary>
        Pdf,
        /// <summary>Word 2007 and later (Office Open XML).</summary>
        Docx,
        /// <summary>Word 97-2003.</summary>
        Doc,
        /// <summary>OpenDocument text.</summary>
        Odt,
        /// <summary>Rich Text Format.</summary>
        Rtf,
        /// <summary>HTML page.</summary>
        Html,
        /// <summary>Single-file web archive (MIME HTML).</summary>
        Mhtml,
        /// <summary>Plain text (UTF-8).</summary>
        Txt
    }
}
