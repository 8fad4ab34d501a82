/*
 * Maps one configuration element whose only attribute, DataProvider, is required, so loading fails
 * when it is absent.
 */
using System.Configuration;

namespace RentaRel.BusinessPlatform.Common.Web.Configuration.WebControlSections
{
    /// <summary>
    /// Konfiguracja modułu.
    /// </summary>
    public class WebSectionEncodeManagerConfig : ConfigurationElement
    {
        [ConfigurationProperty("DataProvider", IsRequired = true)]
        public string DataProvider => (string) base["DataProvider"];
    }
}
