/*
 * Defines the WorkflowRuntime configuration section. It exposes a CommonParameters collection of
 * name/value elements, which WorkflowRuntimeConfigurationProvider reads to derive per-core
 * workflow limits.
 */
namespace RentaRel.BusinessPlatform.Workflow.Host.Configuration
{
    using System.Configuration;
    internal sealed class WorkflowRuntimeConfigurationSection : ConfigurationSection
    {
        #region " constants "
        
        internal const string DefaultSectionName = "WorkflowRuntime";

        #endregion

        #region " properties "

        /// <summary>
        /// The collection is read through the base ConfigurationSection indexer under the same
        /// "CommonParameters" key that the attribute declares.
        /// </summary>
        [ConfigurationProperty("CommonParameters", DefaultValue = null)]
        internal NameValueConfigurationCollection CommonParameters
        {
            get
            {
                return ( NameValueConfigurationCollection ) this [ "CommonParameters" ];
            }
        }

        #endregion
    }
}
