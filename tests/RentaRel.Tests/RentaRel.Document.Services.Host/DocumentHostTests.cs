/*
 * Two groups of tests for the document service host. DocumentHostTests share one
 * HostedDocumentService and go through its WCF client. They check generation, conversion to
 * several formats and repository-based generation, and that server exceptions reach the client as
 * FaultException<ExceptionDetail> carrying the exception's type name. DocumentHostRulesTests build
 * DocumentWcfService and DocumentHostService directly, and they reach private host members by name
 * through HostedDocumentService.CallHost. With these they check the licence check on start,
 * argument validation, the need for a schema repository, parsing of converter settings, starting
 * from another folder and byte formatting.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Threading;
using NLog;
using RentaRel.Document.Services.Api.Conversion;
using RentaRel.Document.Services.Api.Generation;
using RentaRel.Document.Services.Core.API.Implementation;
using RentaRel.Document.Services.Core.Configuration.Conversion;
using RentaRel.Document.Services.Core.Repository;
using RentaRel.Document.Services.Host;
using RentaRel.Document.Services.Host.Wcf;
using Xunit;

namespace RentaRel.Tests.DocumentServicesHost
{
    /// <summary>
    /// IClassFixture builds one HostedDocumentService for every test in this class and hands it to
    /// the constructor.
    /// </summary>
    public class DocumentHostTests : IClassFixture<HostedDocumentService>
    {
        private readonly HostedDocumentService _host;

        public DocumentHostTests(HostedDocumentService host)
        {
            _host = host;
        }

        [Fact]
        public void HostedService_GeneratesAndConvertsThroughItsContract()
        {
            var client = _host.Client;
            var template = Encoding.UTF8.GetBytes(HostedDocumentService.Template);

            // In the generated document the ampersand from the data is escaped as &amp;, while the
            // text conversion below shows it plain.
            var generated = client.GenerateDocument(template, HostedDocumentService.Data, HostedDocumentService.Schema);
            Assert.Contains("Dear ACME &amp; Sons,", Encoding.UTF8.GetString(generated));
            // An empty schema string is accepted, and the PDF is recognised by its %PDF header.
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(client.GenerateToFormat(template, HostedDocumentService.Data, "", ConversionFormat.Pdf)));
            Assert.Contains("Dear ACME & Sons,", Encoding.UTF8.GetString(client.Convert(generated, ConversionFormat.Txt)));
            // MHTML comes from the HTML converter, which the host puts before the LibreOffice pool.
            Assert.Contains("multipart/related", Encoding.ASCII.GetString(client.Convert(generated, ConversionFormat.Mhtml)));

            // Generating from repository paths must give byte-for-byte the same document as
            // passing the template and schema inline.
            Assert.Equal(generated, client.RepositoryGenerateDocument("/Templates/Letter.fodt", HostedDocumentService.Data, "/Schemas/Letter.xsd"));
            var text = Encoding.UTF8.GetString(client.RepositoryGenerateToFormat(
                "/Templates/Letter.fodt", HostedDocumentService.Data, "/Schemas/Letter.xsd", ConversionFormat.Txt));
            // The amount appears with two decimals and a dot separator.
            Assert.Contains("Amount: 12.50", text);
        }

        [Theory]
        [InlineData("", "System.ArgumentException")]
        [InlineData("/Templates/Missing.fodt", "RentaRel.Document.Services.Core.Exceptions.RepositoryItemNotFoundException")]
        public void FailedCall_ReachesTheClientAsFault(string templatePath, string exceptionType)
        {
            // Detail.Type holds the full type name of the exception thrown on the server. An empty
            // path gives ArgumentException, and an unknown path gives the repository's not-found
            // exception.
            var fault = Assert.Throws<FaultException<ExceptionDetail>>(
                () => _host.Client.RepositoryGenerateDocument(templatePath, HostedDocumentService.Data, ""));
            Assert.Equal(exceptionType, fault.Detail.Type);
        }
    }

    public class DocumentHostRulesTests
    {
        [Fact]
        public void Start_StopsAtLicenceCheck()
        {
            // In this environment Start throws LicenseException, and its message quotes the name
            // being checked.
            var e = Assert.Throws<LicenseException>(() => new DocumentHostService(LogManager.GetLogger(DocumentWcfService.LoggerName)).Start());
            Assert.Contains("'VDS'", e.Message);
        }

        [Theory]
        [InlineData("GenerateDocument", "template")]
        [InlineData("GenerateToFormat", "schemaXml")]
        [InlineData("RepositoryGenerateDocument", "templatePath")]
        [InlineData("RepositoryGenerateToFormat", "schemaPath")]
        [InlineData("Convert", "document")]
        [InlineData("Generate", "generationParameters")]
        public void MissingArgument_IsRefusedByName(string operation, string parameter)
        {
            // The service gets an empty converter list and no repository. Each case leaves exactly
            // one argument null or empty: GenerateToFormat with a null schema must report
            // "schemaXml", and RepositoryGenerateDocument with an empty path must report
            // "templatePath".
            var service = new DocumentWcfService(new DocumentServices(new DocumentGenerator(), new CompositeDocumentConverter(new IDocumentConverter[0])), null);
            Action call;
            switch (operation)
            {
                case "GenerateDocument": call = () => service.GenerateDocument(null, "<a/>", ""); break;
                case "GenerateToFormat": call = () => service.GenerateToFormat(new byte[1], "<a/>", null, ConversionFormat.Pdf); break;
                case "RepositoryGenerateDocument": call = () => service.RepositoryGenerateDocument("", "<a/>", ""); break;
                case "RepositoryGenerateToFormat": call = () => service.RepositoryGenerateToFormat("/a", "<a/>", null, ConversionFormat.Pdf); break;
                case "Convert": call = () => service.Convert(null, ConversionFormat.Pdf); break;
                default: call = () => service.Generate(new TemplateData(), null); break;
            }
            // ThrowsAny also accepts subclasses such as ArgumentNullException, so only the
            // ParamName is fixed.
            Assert.Equal(parameter, Assert.ThrowsAny<ArgumentException>(call).ParamName);
        }

        [Fact]
        public void SchemaPath_NeedsSchemaRepository()
        {
            // TemplatesOnly implements IRepository alone. A non-empty schema path then cannot be
            // served, and the message names the repository's type.
            var service = new DocumentWcfService(new DocumentServices(new DocumentGenerator(), new CompositeDocumentConverter(new IDocumentConverter[0])), new TemplatesOnly());
            var e = Assert.Throws<NotSupportedException>(() => service.RepositoryGenerateDocument("/a", "<a/>", "/s"));
            Assert.Contains(typeof(TemplatesOnly).FullName, e.Message);
        }

        [Theory]
        [InlineData("WorkTimeOut")]
        [InlineData("ForceCleanWorkingPath")]
        [InlineData("WorkerAmount")]
        [InlineData("StartingPort")]
        public void ConverterSetting_ThatDoesNotParse_StopsTheStart(string key)
        {
            // Every setting holds a string that parses. The theory then spoils one of them.
            var element = new LibreConverterConfigurationElement
            {
                LibreConverterJarPath = "a.jar", InitialDocumentPath = "a.fodt", RootPath = "w", BinPath = "b",
                WorkTimeOut = "60", ForceCleanWorkingPath = "true", WorkerAmount = "2", StartingPort = "8100"
            };
            // Reflection sets the property named by the theory's key, so one test covers all four
            // settings.
            typeof(LibreConverterConfigurationElement).GetProperty(key).SetValue(element, "x1");

            // Reading the element must fail on the spoiled value, and the message names both key
            // and value, e.g. "'WorkerAmount' key: x1".
            var e = Assert.Throws<ConfigurationErrorsException>(() => HostedDocumentService.CallHost(null, "GetConverterConfiguration", element));
            Assert.Contains("'" + key + "' key: x1", e.Message);
        }

        [Fact]
        public void Start_FromAnotherFolder_GivesNoConverter()
        {
            // The converter's relative paths resolve against the current directory, which lacks the program's
            // Conversion folder here, so the pool cannot start.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vds-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                // InFolder runs the call with the temporary folder as the current directory.
                // CreateLibreDocumentConverter then returns null instead of throwing.
                Assert.Null(HostedDocumentService.InFolder(folder, () => HostedDocumentService.CallHost(
                    new DocumentHostService(LogManager.GetLogger(DocumentWcfService.LoggerName)), "CreateLibreDocumentConverter", CancellationToken.None)));
            }
            finally
            {
                // Deletes recursively, since the call may have left files behind.
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData(3221225472L, "3 GB")]
        [InlineData(1024L, "1024 Bytes")]
        [InlineData(0L, "0 Bytes")]
        public void MemoryFigures_AreShownInTheLargestUnitExceeded(long bytes, string expected)
        {
            // 3221225472 is 3 × 1073741824, so it shows as "3 GB". 1024 does not exceed 1024, so
            // it stays "1024 Bytes", and 0 gives "0 Bytes".
            Assert.Equal(expected, HostedDocumentService.CallHost(null, "FormatBytes", bytes));
        }

        private sealed class TemplatesOnly : IRepository
        {
            /// <summary>
            /// Any path gives an empty template.
            /// </summary>
            public byte[] GetTemplate(string templatePath) => new byte[0];
        }

        private sealed class TemplateData : ITemplateData
        {
            /// <summary>
            /// Fixed values for Generate. The test passes null as the other argument, so these
            /// values are never read for generation.
            /// </summary>
            public string TemplatePath => "/a";
            public string SchemaPath => "";
            public string Data => "<a/>";
        }
    }
}
