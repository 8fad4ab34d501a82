/*
 * Reads the WebControlConfig section into typed settings: a collection of control type entries,
 * several sub-elements that each name a data provider for a framework service, and flat values for
 * script and stylesheet minimizing, merging, compression, cache size and expiration, the
 * stylesheet folder and handler caching. Config loads the section once and holds it statically.
 * Every element-valued property fetches its element on first read and returns the same reference
 * afterwards, while the scalar properties go through the section's indexer on each read.
 * WebControlConfigCollection keys its WebControlConfigItem entries by their type attribute.
 */
using System;
using System.Configuration;
using RentaRel.Framework.Web.Core.Configuration.WebControlSections;

namespace RentaRel.Framework.Web.Core.Configuration
{
    public class WebControlConfig : ConfigurationSection
    {
        #region Fields

        private static readonly object lockMonitor = new object();
        private static WebControlConfig m_oConfig;
        private WebControlConfigCollection m_oControls;
        private WebSectionHelpDesignerConfig m_oWebSectionHelpDesigner;
        private WebSectionStateManagerConfig m_oWebSectionStateManager;
        private WebSectionEncodeManagerConfig m_oWebSectionEncodeManager;
        private WebOnDuplicateActionConfig m_oWebOnDuplicateActionConfig;
        private WebSectionUserSessionIdManagerConfig m_oWebSectionUserSessionIdManager;
        private WebSectionUploadDataHandlerConfig m_oWebSectionUploadDataHandlerConfig;

        #endregion Fields
        #region Properties

        public static WebControlConfig Config
        {
            get {
                // Checked once outside the lock so later reads skip locking, and again inside it
                // so two threads arriving together load the section only once. A missing section
                // leaves null, and the load is retried on the next read.
                if (m_oConfig == null)
                {
                    lock (lockMonitor)
                    {
                        if (m_oConfig == null)
                        {
                            m_oConfig = ConfigurationManager.GetSection("WebControlConfig") as WebControlConfig;
                        }
                    }
                }

                return m_oConfig;
            }
        }

        [ConfigurationProperty("Controls")]
        public WebControlConfigCollection Controls
        {
            get {
                // The fetched reference is stored so later reads skip the indexer; a null result
                // is not remembered, so the indexer is asked again next time.
                if (m_oControls == null)
                {
                    m_oControls = this["Controls"] as WebControlConfigCollection;
                }
                return m_oControls;
            }
        }

        [ConfigurationProperty("WebSectionHelpDesigner")]
        public WebSectionHelpDesignerConfig WebSectionHelpDesigner
        {
            get
            {
                if (m_oWebSectionHelpDesigner == null)
                {
                    m_oWebSectionHelpDesigner = 
                        this["WebSectionHelpDesigner"] as WebSectionHelpDesignerConfig;
                }
                return m_oWebSectionHelpDesigner;
            }
        }


        [ConfigurationProperty("WebSectionStateManager")]
        public WebSectionStateManagerConfig WebSectionStateManager
        {
            get
            {
                if (m_oWebSectionStateManager == null)
                {
                    m_oWebSectionStateManager = 
                        this["WebSectionStateManager"] as WebSectionStateManagerConfig;
                }
                return m_oWebSectionStateManager;
            }
        }

        [ConfigurationProperty("WebSectionEncodeManager")]
        public WebSectionEncodeManagerConfig WebSectionEncodeManager
        {
            get
            {
                if (m_oWebSectionEncodeManager == null)
                {
                    m_oWebSectionEncodeManager = this["WebSectionEncodeManager"] as WebSectionEncodeManagerConfig;
                }
                return m_oWebSectionEncodeManager;
            }
        }


        /// <summary>
        /// Element name, property name and type name are all WebOnDuplicateActionConfig here.
        /// </summary>
        [ConfigurationProperty("WebOnDuplicateActionConfig")]
        public WebOnDuplicateActionConfig WebOnDuplicateActionConfig
        {
            get
            {
                if (m_oWebOnDuplicateActionConfig == null)
                {
                    m_oWebOnDuplicateActionConfig = this["WebOnDuplicateActionConfig"] as WebOnDuplicateActionConfig;
                }
                return m_oWebOnDuplicateActionConfig;
            }
        }

        [ConfigurationProperty("WebSectionUserSessionIdManager")]
        public WebSectionUserSessionIdManagerConfig WebSectionUserSessionIdManager
        {
            get
            {
                if (m_oWebSectionUserSessionIdManager == null)
                {
                    m_oWebSectionUserSessionIdManager =
                        this["WebSectionUserSessionIdManager"] as WebSectionUserSessionIdManagerConfig;
                }
                return m_oWebSectionUserSessionIdManager;
            }
        }

        /// <summary>
        /// The property drops the Config suffix, but the configuration element name keeps it, so
        /// the file must use WebSectionUploadDataHandlerConfig.
        /// </summary>
        [ConfigurationProperty("WebSectionUploadDataHandlerConfig")]
        public WebSectionUploadDataHandlerConfig WebSectionUploadDataHandler
        {
            get
            {
                if (m_oWebSectionUploadDataHandlerConfig == null)
                {
                    m_oWebSectionUploadDataHandlerConfig =
                        this["WebSectionUploadDataHandlerConfig"] as WebSectionUploadDataHandlerConfig;
                }
                return m_oWebSectionUploadDataHandlerConfig;
            }
        }

        [ConfigurationProperty("MinimizeJs")]
        public bool MinimizeJs
        {
            // The flag properties cast the raw value straight to bool, and each read goes back to
            // the section rather than to a cached field.
            get { return (bool)this["MinimizeJs"]; }
        }

        [ConfigurationProperty("MinimizeCss")]
        public bool MinimizeCss
        {
            get { return (bool)this["MinimizeCss"]; }
        }

        [ConfigurationProperty("MargeJs")]
        public bool MargeJs
        {
            get { return (bool)this["MargeJs"]; }
        }

        [ConfigurationProperty("MargeCss")]
        public bool MargeCss
        {
            get { return (bool)this["MargeCss"]; }
        }

        /// <summary>
        /// Pobiera maksymalny rozmiar cachu w MB
        /// Default 20MB
        /// </summary>
        [ConfigurationProperty("CacheFileMaxSize", DefaultValue = 20)]
        [DefaultSettingValue("20")]
        public Int32 CacheFileMaxSize
        {
            // The DefaultValue on the ConfigurationProperty attribute is what gives this cast a
            // value when the attribute is absent from the file.
            get { return (Int32)this["CacheFileMaxSize"]; }
        }


        [ConfigurationProperty("Compress")]
        public bool Compress
        {
            get { return (bool)this["Compress"]; }
        }

        /// <summary>
        /// Folder website where css files are stored.
        /// 
        /// Defaults to WebBlue
        /// </summary>
        [ConfigurationProperty("CssFolder")]
        [System.ComponentModel.DefaultValue("WebBlue")]
        public string CssFolder
        {
            // Read straight from the section; the DefaultValue here comes from
            // System.ComponentModel rather than from the ConfigurationProperty attribute.
            get { return (string)this["CssFolder"]; }
        }

        /// <summary>
        /// Expiration time for Js and Css cache files
        /// </summary>
        [ConfigurationProperty("CacheExpiration")]
        [System.ComponentModel.DefaultValue(0)]
        public int CacheExpiration
        {
            // A count of units read as an int; CacheExpirationUnit holds the unit it is measured
            // in.
            get { return (int)this["CacheExpiration"]; }
        }

        /// <summary>
        /// Expiration units for Js and Css chache files
        /// 
        /// Could be minutes, hours, day, week, month, year
        /// 
        /// defaults to DAY
        /// </summary>
        [ConfigurationProperty("CacheExpirationUnit")]
        [System.ComponentModel.DefaultValue("DAY")]
        public string CacheExpirationUnit
        {
            get { return (string)this["CacheExpirationUnit"]; }
        }

        /// <summary>
        /// Expiration time for caching handler resources.
        /// </summary>
        /// <remarks>Defaults to 5 (minutes)</remarks>
        [ConfigurationProperty("HandlerCache")]
        [System.ComponentModel.DefaultValue(5)]
        public int HandlerCache
        {
            // Read as a plain int on each access, like the other scalar settings.
            get { return (int)this["HandlerCache"]; }
        }

        #endregion Properties
    }

    /// <summary>
    /// One control entry that pairs an instance name with a type name, both required attributes.
    /// </summary>
    public class WebControlConfigItem : ConfigurationElement
    {
        #region Fields

        /// <summary>
        /// Filled only through the setters; while they are null, the getters fall back to the
        /// instance and type attributes from the file without storing them.
        /// </summary>
        private string m_Instance;
        private string m_ObjectType;

        #endregion Fields

        #region Properties

        [ConfigurationProperty("instance", IsRequired = true)]
        public string Instance
        {
            get {
                if (m_Instance == null)
                {
                    return this["instance"] as string;
                }

                return m_Instance;
            }

            set { m_Instance = value; }
        }

        [ConfigurationProperty("type", IsRequired = true)]
        public string ObjectType
        {
            get {
                if (m_ObjectType == null)
                {
                    return this["type"] as string;
                }

                return m_ObjectType;
            }

            set { m_ObjectType = value; }
        }

        #endregion Properties
    }

    public class WebControlConfigCollection : ConfigurationElementCollection
    {
        #region Methods

        protected override ConfigurationElement CreateNewElement()
        {
            return new WebControlConfigItem();
        }

        protected override Object GetElementKey(ConfigurationElement element)
        {
            // Entries are keyed by ObjectType, the type attribute, not by instance.
            return ((WebControlConfigItem)element).ObjectType;
        }

        #endregion Methods
        #region Properties

        public WebControlConfigItem this[int index]
        {
            get {
                return BaseGet(index) as WebControlConfigItem;
            }

            set {
                // Swaps the element at the index by removing it first and then inserting the new
                // one at the same position, so the count stays unchanged when an element existed
                // there.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        #endregion Properties
    }
}
