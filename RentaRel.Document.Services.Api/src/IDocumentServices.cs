using System;
using RentaRel.Document.Services.Api.Conversion;
using RentaRel.Document.Services.Api.Generation;

namespace RentaRel.Document.Services.Api
{
    /// <summary>
    /// Generates documents from templates and XML data, and converts documents between formats.
    /// Disposing releases the converters behind it.
    /// </summary>
    public interface IDocumentServices : IDisposable
    {
        /// <summary>
        /// Populates the template with the data; the result has the template's format.
        /// </summary>
        byte[] GenerateDocument(byte[] template, string data, string schemaXml);

        /// <summary>
        /// Populates the template read from the repository at <paramref name="templatePath"/> with the data.
        /// </summary>
        byte[] GenerateDocument(string templatePath, string data, string schemaXml);

        /// <summary>
        /// Populates the template with the data, then converts the result to <paramref name="outputFormat"/>.
        /// </summary>
        byte[] GenerateToFormat(byte[] template, string data, string schemaXml, ConversionFormat outputFormat);

        /// <summary>
        /// Populates the template read from the repository with the data, then converts the result to
        /// <paramref name="outputFormat"/>.
        /// </summary>
        byte[] GenerateToFormat(string templatePath, string data, string schemaXml, ConversionFormat outputFormat);

        /// <summary>
        /// Converts a document to <paramref name="outputFormat"/>.
        /// </summary>
        byte[] Convert(byte[] document, ConversionFormat outputFormat);

        /// <summary>
        /// Populates the template named by the template data (template and schema read from the repository).
        /// </summary>
        byte[] Generate(ITemplateData templateData, GenerationParameters generationParameters);
    }
}
