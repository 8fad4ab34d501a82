/*
 * Runs the WCF metadata import for one Options set. Inputs are loaded in the constructor and then
 * shared by the import step and the output step. ImportServiceContracts imports contracts and then
 * saves the generated code and configuration as the options request.
 */
using RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.ServiceGeneration;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.Utils
{
    internal class WcfServiceGenerator
    {
        private static readonly NLog.ILogger _logger = NLog.LogManager.GetLogger("Workflow");

        private readonly InputModule _inputModule;
        private readonly Options _options;

        public WcfServiceGenerator(Options options)
        {
            _options = options;
            // Inputs load here, so a caller that wraps both construction and
            // ImportServiceContracts in one try, as WcfServiceProxyFactory does, sees input
            // failures the same way as import failures.
            _inputModule = InputModule.LoadInputs(_options);
        }

        public void ImportServiceContracts()
        {
            var importModule = new ImportModule(_options, _inputModule.InputConfiguration, _inputModule.MetadataDocuments);

            _logger.Trace("WcfServiceGenerator initialization: success");

            importModule.ImportServiceContracts();

            _logger.Trace("WcfServiceGenerator import service contract: success");

            var codeGenOutputModule =
                new CodeGenOutputModule(_options, _inputModule.MetadataDocuments);

            // The output step receives the code unit, the configuration and the flag saying
            // whether a configuration was generated, all taken from the finished import.
            codeGenOutputModule.Save(importModule.CodeCompileUnit,
                importModule.Configuration,
                importModule.ConfigWasGenerated);

            _logger.Trace("WcfServiceGenerator generating files: success");
        }
    }
}
