/*
 * Maps a configuration element with a required DataProvider attribute and an optional
 * ConnectionStringName, both read through the base indexer and cast to string.
 */
using System.Configuration;

namespace RentaRel.BusinessPlatform.Common.Web.Configuration.WebControlSections
{
    /// <summary>
    /// Konfiguracja modułu.
    /// </summary>
    public class WebSectionStateManagerConfig : ConfigurationElement
    {
        [ConfigurationProperty("ConnectionStringName", IsRequired = false)]
        public string ConnectionStringName => (string)base["ConnectionStringName"];

        [ConfigurationProperty("DataProvider", IsRequired = true)]
        public string DataProvider => (string) base["DataProvider"];
    }
}
