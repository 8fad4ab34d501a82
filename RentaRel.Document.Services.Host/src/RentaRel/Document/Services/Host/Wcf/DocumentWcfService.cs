/*
 * WCF facade over IDocumentServices. One instance serves concurrent calls. Each operation checks
 * its arguments, forwards to the document services and logs any exception before rethrowing it.
 * The path-based operations first read the schema XML through the repository, which must implement
 * ISchemaRepository.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using NLog;
using RentaRel.Document.Services.Api;
using RentaRel.Document.Services.Api.Conversion;
using RentaRel.Document.Services.Api.Generation;
using RentaRel.Document.Services.Core.Exceptions;
using RentaRel.Document.Services.Core.Repository;

namespace RentaRel.Document.Services.Host.Wcf
{
    [ExcludeFromCodeCoverage]
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        AddressFilterMode = AddressFilterMode.Any, 
        ConcurrencyMode = ConcurrencyMode.Multiple
    )]
    public class DocumentWcfService : IDocumentWcfService
    {
        /// <summary>
        /// Also used by Program to get its logger, so both write to the same logger name.
        /// </summary>
        public static string LoggerName = "Service";

        private readonly IDocumentServices _documentServices;
        private readonly IRepository _repository;
        private Logger _logger = LogManager.GetLogger(LoggerName);

        public DocumentWcfService(IDocumentServices documentServices, IRepository repository)
        {
            // Only documentServices is checked here. The repository is used only by the path-based
            // operations, through GetSchemaXml.
            Arg.NotNull(nameof(documentServices), documentServices);
            _documentServices = documentServices;
            _repository = repository;
        }

        public byte[] GenerateDocument(byte[] template, string data, string schemaXml)
        {
            try
            {
                // The checks sit inside the try so a rejected argument is logged before it is
                // rethrown to WCF.
                Arg.NotNull(nameof(template), template);
                Arg.NotNull(nameof(data), data);
                Arg.NotNull(nameof(schemaXml), schemaXml);

                return _documentServices.GenerateDocument(template, data, schemaXml);
            }
            catch (Exception e)
            {
                _logger.Error(e);
                throw;
            }
        }

        public byte[] GenerateToFormat(byte[] template, string data, string schemaXml, ConversionFormat outputFormat)
        {
            try
            {
                Arg.NotNull(nameof(template), template);
                Arg.NotNull(nameof(data), data);
                Arg.NotNull(nameof(schemaXml), schemaXml);
                Arg.NotNull(nameof(outputFormat), outputFormat);

                return _documentServices.GenerateToFormat(template, data, schemaXml, outputFormat);
            }
            catch (Exception e)
            {
                _logger.Error(e);
                throw;
            }
        }

        public byte[] RepositoryGenerateDocument(string templatePath, string data, string schemaPath)
        {
            try
            {
                // The template path must be non-empty, while the schema path only has to be
                // non-null.
                Arg.NotNullNorEmpty(nameof(templatePath), templatePath);
                Arg.NotNull(nameof(data), data);
                Arg.NotNull(nameof(schemaPath), schemaPath);

                // Only the schema is resolved here; the template path is passed on as is to the
                // document services.
                var schemaXml = GetSchemaXml(schemaPath);
                return _documentServices.GenerateDocument(templatePath, data, schemaXml);
            }
            catch (Exception e)
            {
                _logger.Error(e);
                throw;
            }
        }

        public byte[] RepositoryGenerateToFormat(string templatePath, string data, string schemaPath, ConversionFormat outputFormat)
        {
            try
            {
                Arg.NotNullNorEmpty(nameof(templatePath), templatePath);
                Arg.NotNull(nameof(data), data);
                Arg.NotNull(nameof(schemaPath), schemaPath);
                Arg.NotNull(nameof(outputFormat), outputFormat);

                var schemaXml = GetSchemaXml(schemaPath);
                return _documentServices.GenerateToFormat(templatePath, data, schemaXml, outputFormat);
            }
            catch (Exception e)
            {
                _logger.Error(e);
                throw;
            }
        }

        public byte[] Convert(byte[] document, ConversionFormat outputFormat)
        {
            try
            {
                Arg.NotNull(nameof(document), document);
                Arg.NotNull(nameof(outputFormat), outputFormat);

                return _documentServices.Convert(document, outputFormat);
            }
            catch (Exception e)
            {
                _logger.Error(e);
                throw;
            }
        }

        public byte[] Generate(ITemplateData templateData, GenerationParameters generationParameters)
        {
            try
            {
                Arg.NotNull(nameof(templateData), templateData);
                Arg.NotNull(nameof(generationParameters), generationParameters);

                return _documentServices.Generate(templateData, generationParameters);
            }
            catch (Exception e)
            {
                _logger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Throws NotSupportedException, naming the repository's actual type, when the repository
        /// cannot look up schemas by path.
        /// </summary>
        private string GetSchemaXml(string schemaPath)
        {
            var schemaRepository = _repository as ISchemaRepository;
            if (schemaRepository != null)
            {
                return schemaRepository.GetSchemaXml(schemaPath);
            }
            throw new NotSupportedException(
                $"Path handling in the service is available only if the configured repository implements the ISchemaRepository interface. Currently configured repository is of type {_repository.GetType()}.");
        }
    }
}
