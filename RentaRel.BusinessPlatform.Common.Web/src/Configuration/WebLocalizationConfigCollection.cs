/*
 * Holds the charset entries of the localization section, keyed by their type attribute. It offers
 * positional access and a cached lookup of the charset set for the JavaScript type.
 */
using System.Configuration;

namespace RentaRel.BusinessPlatform.Common.Web.Configuration
{
    /// <summary>
    /// Kolekcje elementów konfiguracji modułu.
    /// </summary>
    public class WebLocalizationConfigCollection : ConfigurationElementCollection
    {
        private string m_JSCharset = null;

        /// <summary>
        /// Indekser elementu.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>Referencja obiektu <see cref="WebLocalizationConfigItem"/>.</returns>
        public WebLocalizationConfigItem this[int index]
        {
            get
            {
                return BaseGet(index) as WebLocalizationConfigItem;
            }
            set
            {
                // An element already at the index is removed first, so the new one takes that
                // exact position instead of shifting it.
                if (BaseGet(index) != null)
                    BaseRemoveAt(index);

                BaseAdd(index, value);
            }

        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new WebLocalizationConfigItem();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Keying by ObjectType makes two entries with the same type attribute count as one key
            // in the collection.
            return ((WebLocalizationConfigItem)element).ObjectType;
        }
        /// <summary>
        /// Referencja do konfiguracji w JS'ie.
        /// </summary>
        public string JSCharset
        {
            get
            {
                // The scan takes the first entry whose type equals JavaScript exactly (ordinal,
                // case-sensitive) and caches its charset. If there is no such entry the field
                // stays null, and every call scans again.
                if (m_JSCharset == null)
                    foreach (WebLocalizationConfigItem oItem in this)
                    {
                        if (oItem.ObjectType == WebLocalizationConfig.TYPE_JAVASCRIPT)
                        {
                            m_JSCharset = oItem.Charset;
                            break;
                        }
                    }
                return m_JSCharset;
            }
        }
    }
}
