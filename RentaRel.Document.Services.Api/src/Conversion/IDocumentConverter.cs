namespace RentaRel.Document.Services.Api.Conversion
{
    /// <summary>
    /// Converts documents to one or more output formats.
    /// </summary>
    public interface IDocumentConverter
    {
        /// <summary>
        /// Tells whether the converter produces <paramref name="outputFormat"/>.
        /// </summary>
        bool CanConvert(ConversionFormat outputFormat);

        /// <summary>
        /// Converts the document (its input format is recognized from its content) to <paramref name="outputFormat"/>.
        /// </summary>
        byte[] Convert(byte[] document, ConversionFormat outputFormat);
    }
}
