/*
 * Loads the WebLocalizationConfig section from application configuration once and keeps it in a
 * static field shared by all callers. Its Settings collection holds the per-type charset entries,
 * whose type names are matched against the JavaScript and Page constants.
 */
using System.Configuration;

namespace RentaRel.BusinessPlatform.Common.Web.Configuration
{
    /// <summary>
    /// Konfiguracja kodowania zasobów wynikowych.
    /// </summary>
    public class WebLocalizationConfig : ConfigurationSection
    {
        private static readonly object lockMonitor = new object();
        public const string TYPE_JAVASCRIPT = "JavaScript";
        public const string TYPE_PAGE = "Page";

        private static WebLocalizationConfig m_oConfig;
        private WebLocalizationConfigCollection m_oSettings;

        /// <summary>
        /// Inicjalizacja konfiguracji.
        /// </summary>
        public static WebLocalizationConfig Config
        {
            get
            {
                // The outer test skips the lock once the section is loaded, and the inner test
                // stops a thread that waited on the lock from reading the section again.
                if (m_oConfig == null)
                {
                    lock (WebLocalizationConfig.lockMonitor)
                    {
                        if (m_oConfig == null)
                        {
                            // When the section is missing or of another type, the as cast leaves
                            // null, so every later access repeats the lookup and returns null.
                            m_oConfig = ConfigurationManager.GetSection("WebLocalizationConfig") as WebLocalizationConfig;
                        }
                    }
                }
                return m_oConfig;
            }
        }

        /// <summary>
        /// Konfiguracja dla pojedynczego typu
        /// </summary>
        [ConfigurationProperty("Settings")]
        public WebLocalizationConfigCollection Settings
        {
            get
            {
                // The collection is fetched once per section instance and cached in the field for
                // later reads.
                if (m_oSettings == null)
                {
                    m_oSettings = base["Settings"] as WebLocalizationConfigCollection;
                }
                return m_oSettings;
            }
        }
    }
}
