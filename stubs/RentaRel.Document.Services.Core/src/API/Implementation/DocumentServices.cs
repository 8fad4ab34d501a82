// Stands in for the document services (RentaRel.Document.Services.Core.API.Implementation.DocumentServices):
// generation through the generator and its repository, conversion through the converter.
using System;
using RentaRel.Document.Services.Api;
using RentaRel.Document.Services.Api.Conversion;
using RentaRel.Document.Services.Api.Generation;
using RentaRel.Document.Services.Core.Repository;

namespace RentaRel.Document.Services.Core.API.Implementation
{
    /// <summary>
    /// Generates documents and converts them; disposing disposes the converter.
    /// </summary>
    public class DocumentServices : IDocumentServices
    {
        private readonly DocumentGenerator _generator;
        private readonly IDocumentConverter _converter;

        public DocumentServices(DocumentGenerator generator, IDocumentConverter converter)
        {
            _generator = generator;
            _converter = converter;
        }

        public byte[] GenerateDocument(byte[] template, string data, string schemaXml)
        {
            return _generator.Generate(template, data, schemaXml);
        }

        public byte[] GenerateDocument(string templatePath, string data, string schemaXml)
        {
            return _generator.Generate(GetRepository().GetTemplate(templatePath), data, schemaXml);
        }

        public byte[] GenerateToFormat(byte[] template, string data, string schemaXml, ConversionFormat outputFormat)
        {
            return _converter.Convert(GenerateDocument(template, data, schemaXml), outputFormat);
        }

        public byte[] GenerateToFormat(string templatePath, string data, string schemaXml, ConversionFormat outputFormat)
        {
            return _converter.Convert(GenerateDocument(templatePath, data, schemaXml), outputFormat);
        }

        public byte[] Convert(byte[] document, ConversionFormat outputFormat)
        {
            return _converter.Convert(document, outputFormat);
        }

        public byte[] Generate(ITemplateData templateData, GenerationParameters generationParameters)
        {
            string schemaXml = null;
            if (!string.IsNullOrEmpty(templateData.SchemaPath))
            {
                var schemaRepository = GetRepository() as ISchemaRepository;
                if (schemaRepository == null)
                    throw new NotSupportedException("The configured repository holds no schemas.");
                schemaXml = schemaRepository.GetSchemaXml(templateData.SchemaPath);
            }
            return GenerateDocument(templateData.TemplatePath, templateData.Data, schemaXml);
        }

        public void Dispose()
        {
            (_converter as IDisposable)?.Dispose();
        }

        private IRepository GetRepository()
        {
            if (_generator.Repository == null)
                throw new InvalidOperationException("No template repository is configured (CONNECT_STRING_VERSION_SERVER).");
            return _generator.Repository;
        }
    }
}
