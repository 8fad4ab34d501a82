/*
 * Maps an upload configuration element: only the Handler attribute is required, while
 * ConnectionStringName and Folder may be omitted, and each value is read through the base indexer
 * as a string.
 */
using System.Configuration;

namespace RentaRel.BusinessPlatform.Common.Web.Configuration.WebControlSections
{
    /// <summary>
    /// Konfiguracja modułu.
    /// </summary>
    public class WebSectionUploadDataHandlerConfig : ConfigurationElement
    {
        [ConfigurationProperty("ConnectionStringName", IsRequired = false)]
        public string ConnectionStringName => (string)base["ConnectionStringName"];

        [ConfigurationProperty("Folder", IsRequired = false)]
        public string Folder => (string)base["Folder"];
        [ConfigurationProperty("Handler", IsRequired = true)]
        public string Handler => (string) base["Handler"];
    }
}
