using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel.Description;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.ServiceGeneration
{
    /// <summary>
    /// Writes what an import made: the code to the output file and the configuration to its file, each unless
    /// switched off.
    /// </summary>
    internal sealed class CodeGenOutputModule
    {
        private readonly Options m_options;

        public CodeGenOutputModule(Options a_options, List<MetadataSection> a_metadataDocuments)
        {
            m_options = a_options;
        }

        public void Save(CodeCompileUnit a_codeCompileUnit, System.Configuration.Configuration a_configuration, bool a_configWasGenerated)
        {
            if (!m_options.NoCode)
            {
                using (var writer = new StreamWriter(m_options.OutputFileArg))
                    m_options.CodeProvider.GenerateCodeFromCompileUnit(a_codeCompileUnit, writer, new CodeGeneratorOptions { BracingStyle = "C" });
            }

            if (!m_options.NoConfig && a_configWasGenerated && a_configuration != null)
                a_configuration.Save();
        }
    }
}
