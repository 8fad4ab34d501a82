/*
 * One localization entry with a required charset and type and an optional lang, each read from the
 * XML attribute of the same name.
 */
using System.Configuration;

namespace RentaRel.BusinessPlatform.Common.Web.Configuration
{
    /// <summary>
    /// Konfiguracja kodowania Web dla pojedynczego typu.
    /// </summary>
    public class WebLocalizationConfigItem : ConfigurationElement
    {
        [ConfigurationProperty("charset", IsRequired = true)]
        public string Charset
        {
            get { return (string)base["charset"]; }
        }
        [ConfigurationProperty("lang", IsRequired = false)]
        public string Lang
        {
            get { return (string)base["lang"]; }
        }
        /// <summary>
        /// The type value is the collection key and is compared with the TYPE_ constants of the
        /// section.
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true)]
        public string ObjectType
        {
            get { return (string)base["type"]; }
        }
    }
}
