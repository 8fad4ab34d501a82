/*
 * Binds the NLBHeartBeat configuration section. Each of its four int attributes is optional and
 * falls back to its DefaultValue when missing. No validator is attached, so zero or negative
 * values are returned as written.
 */
using System.Configuration;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.Framework;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration
{
    public class NLBHeartBeatConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// This defaults to 3 when the attribute is absent. The code gives it no unit.
        /// </summary>
        [ConfigurationProperty("Livness", IsRequired = false, DefaultValue = 3)]
        public int Livness
        {
            get => (int)this["Livness"];
            set => this["Livness"] = value;
        }

        /// <summary>
        /// This defaults to 10 seconds.
        /// </summary>
        [ConfigurationProperty("IntervalInSeconds", IsRequired = false, DefaultValue = 10)]
        public int IntervalInSeconds
        {
            get => (int)this["IntervalInSeconds"];
            set => this["IntervalInSeconds"] = value;
        }

        /// <summary>
        /// This defaults to 30 seconds and is surfaced as RequestTimeout.
        /// </summary>
        [ConfigurationProperty("RequestTimeoutInSeconds", IsRequired = false, DefaultValue = 30)]
        public int RequestTimeoutInSeconds
        {
            get => (int)this["RequestTimeoutInSeconds"];
            set => this["RequestTimeoutInSeconds"] = value;
        }

        /// <summary>
        /// This defaults to 30 seconds and is surfaced as TaskOwnershipTime.
        /// </summary>
        [ConfigurationProperty("TaskOwnershipTimeInSeconds", IsRequired = false, DefaultValue = 30)]
        public int TaskOwnershipTimeInSeconds
        {
            get => (int)this["TaskOwnershipTimeInSeconds"];
            set => this["TaskOwnershipTimeInSeconds"] = value;
        }
    }
}
