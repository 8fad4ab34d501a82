/*
 * Binds the NLBHost configuration section: the host port and address that the client provider
 * turns into a TCP connect address, plus an optional worker name. None of the three attributes is
 * required, and none declares a DefaultValue.
 */
using System.Configuration;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Infrastructure.Configuration;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.Framework;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration
{
    public class NLBHostConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("Port", IsRequired = false)]
        public int Port
        {
            get => (int)this["Port"];
            set => this["Port"] = value;
        }

        [ConfigurationProperty("Address", IsRequired = false)]
        public string Address
        {
            get => (string)this["Address"];
            set => this["Address"] = value;
        }

        /// <summary>
        /// Readers treat both an empty and a null worker name as "not set".
        /// </summary>
        [ConfigurationProperty("WorkerName", IsRequired = false)]
        public string WorkerName
        {
            get => (string)this["WorkerName"];
            set => this["WorkerName"] = value;
        }
    }
}
