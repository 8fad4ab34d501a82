using System.CodeDom.Compiler;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.ServiceGeneration
{
    /// <summary>
    /// What a client proxy generation reads and writes, and how the code is shaped.
    /// </summary>
    internal sealed class Options
    {
        public Options(CodeDomProvider a_codeProvider)
        {
            CodeProvider = a_codeProvider;
        }

        /// <summary>
        /// The language the proxy code is written in.
        /// </summary>
        public CodeDomProvider CodeProvider { get; }

        /// <summary>
        /// The WSDL and schema files read.
        /// </summary>
        public string[] Inputs { get; set; }

        public string DirectoryArg { get; set; }

        public string ConfigFileArg { get; set; }

        public string OutputFileArg { get; set; }

        public bool NoConfig { get; set; }

        public bool NoCode { get; set; }

        /// <summary>
        /// Only synchronous operation methods (no task-based ones).
        /// </summary>
        public bool SyncMethodOnly { get; set; }

        public bool AsyncMethods { get; set; }

        public bool TypedMessages { get; set; }
    }
}
