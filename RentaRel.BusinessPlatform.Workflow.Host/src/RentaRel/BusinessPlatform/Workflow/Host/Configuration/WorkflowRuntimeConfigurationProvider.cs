/*
 * Computes workflow limits by scaling per-core settings from the WorkflowRuntime configuration
 * section by the processor count. The section is loaded once, in a field initializer when the
 * provider is created. Its CommonParameters are copied into a fresh name/value collection on every
 * property read.
 */
namespace RentaRel.BusinessPlatform.Workflow.Host.Configuration
{
    using System;
    using System.Collections.Specialized;
    using System.Configuration;
    using RentaRel.BusinessPlatform.Core;
    using RentaRel.BusinessPlatform.Core.Configuration;
    using RentaRel.BusinessPlatform.Workflow.Services.Configuration;

    [PlatformConfigMetadata(PlatformElementType.Service, typeof (IWorkflowRuntimeConfiguration))]
    internal sealed class WorkflowRuntimeConfigurationProvider : IWorkflowRuntimeConfiguration
    {
        /// <summary>
        /// If "maxWorkflowsPerCore" is missing or not an integer, it falls back to 5 per core. For
        /// example, 8 processors with no setting give 40, and with "3" they give 24.
        /// </summary>
        public int MaxWorkflows
        {
            get
            {
                int value;
                return Environment.ProcessorCount * (int.TryParse(CommonParameters["maxWorkflowsPerCore"], out value) ? value : 5);
            }
        }

        /// <summary>
        /// Uses the same rule as MaxWorkflows, but with the "maxLoadedWorkflowsPerCore" key and the
        /// same default of 5.
        /// </summary>
        public int MaxLoadedWorkflows
        {
            get
            {
                int value;
                return Environment.ProcessorCount * (int.TryParse(CommonParameters["maxLoadedWorkflowsPerCore"], out value) ? value : 5);
            }
        }

        /// <summary>
        /// Builds a new collection on every access. A name that appears twice gets both values
        /// added, and the indexer then returns them comma-joined, which fails int.TryParse and
        /// yields the default.
        /// </summary>
        private NameValueCollection CommonParameters
        {
            get
            {
                var nameValueCollection = new NameValueCollection();

                foreach ( NameValueConfigurationElement element in m_workflowRuntimeSection.CommonParameters )
                    nameValueCollection.Add(element.Name, element.Value);

                return nameValueCollection;
            }
        }

        /// <summary>
        /// The section name here is the same string as
        /// WorkflowRuntimeConfigurationSection.DefaultSectionName.
        /// </summary>
        private readonly WorkflowRuntimeConfigurationSection m_workflowRuntimeSection =
            ConfigurationLoader.GetSection<WorkflowRuntimeConfigurationSection>("WorkflowRuntime", throwException: true);
    }
}
