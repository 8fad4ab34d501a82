using System.CodeDom;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.ServiceGeneration
{
    /// <summary>
    /// Imports the contracts and endpoints of the metadata into client code and, unless switched off, client
    /// configuration.
    /// </summary>
    internal sealed class ImportModule
    {
        private readonly Options m_options;
        private readonly List<MetadataSection> m_metadataDocuments;

        public ImportModule(Options a_options, System.Configuration.Configuration a_inputConfiguration, List<MetadataSection> a_metadataDocuments)
        {
            m_options = a_options;
            m_metadataDocuments = a_metadataDocuments;
            Configuration = a_inputConfiguration ?? (a_options.NoConfig ? null : OpenConfiguration(a_options.ConfigFileArg));
        }

        public CodeCompileUnit CodeCompileUnit { get; } = new CodeCompileUnit();

        public System.Configuration.Configuration Configuration { get; }

        public bool ConfigWasGenerated { get; private set; }

        public void ImportServiceContracts()
        {
            var importer = new WsdlImporter(new MetadataSet(m_metadataDocuments));
            var generator = new ServiceContractGenerator(CodeCompileUnit, Configuration);

            if (m_options.TypedMessages)
                generator.Options |= ServiceContractGenerationOptions.TypedMessages;
            // AsyncMethods sets the asynchronous flag in both directions and clears it explicitly
            // when false, whatever the generator's default is.
            if (m_options.AsyncMethods)
                generator.Options |= ServiceContractGenerationOptions.AsynchronousMethods;
            else
                generator.Options &= ~ServiceContractGenerationOptions.AsynchronousMethods;

            foreach (var contract in importer.ImportAllContracts())
            {
                // The suppression behaviors must be on the operations before
                // GenerateServiceContractType runs for this contract.
                if (m_options.SyncMethodOnly)
                {
                    foreach (var operation in contract.Operations)
                        operation.Behaviors.Add(new SuppressCodeMethodOperationExtension(SuppressionMode.SuppressTask));
                }

                generator.GenerateServiceContractType(contract);
            }

            // With no configuration, endpoints are skipped and ConfigWasGenerated stays false.
            if (Configuration == null)
                return;

            foreach (var endpoint in importer.ImportAllEndpoints())
            {
                ChannelEndpointElement element;
                generator.GenerateServiceEndpoint(endpoint, out element);
                // This becomes true once any endpoint is generated, so metadata with no endpoints
                // leaves it false even when a configuration exists.
                ConfigWasGenerated = true;
            }
        }

        private static System.Configuration.Configuration OpenConfiguration(string a_fileName)
        {
            // A missing file is first created as an empty configuration root, so that
            // OpenMappedExeConfiguration has a document to load and later write into.
            if (!File.Exists(a_fileName))
                File.WriteAllText(a_fileName, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration />");

            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = a_fileName }, ConfigurationUserLevel.None);
        }
    }
}
