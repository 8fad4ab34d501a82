/*
 * Defines the configuration schema for the menu: one section with six child elements that each
 * name an implementation type through a required impl attribute, plus a styles element of optional
 * string attributes. Loader and LoadingStrategy must appear in the section, while AppInfoProvider,
 * RenderConstraint, Serializer, Cache and Styles may be left out. Every property reads and writes
 * the base configuration property bag under a key equal to its attribute name, so the attribute
 * and the indexer key must change together.
 */
using System;
using System.Configuration;

namespace RentaRel.Framework.Menu.Integration
{
    /// <summary>
    /// Names an implementation type as a type name string; a present element without impl fails
    /// configuration validation.
    /// </summary>
    public class MenuLogicElement : ConfigurationElement
    {
        [ConfigurationProperty("impl", IsRequired = true)]
        public string Impl
        {
            get
            {
                // The indexer key must match the name in the ConfigurationProperty attribute
                // above, or the value is never bound.
                return ((String)base["impl"]);
            }
            set
            {
                base["impl"] = value;
            }
        }
    }

    /// <summary>
    /// Root menu section, read by the provider factory from the MenuGroup/MenuSection path.
    /// </summary>
    public class MenuSection : ConfigurationSection
    {
        [ConfigurationProperty("Styles", IsRequired = false)]
        public MenuStylesElement Styles
        {
            get
            {
                return ((MenuStylesElement)base["Styles"]);
            }
            set
            {
                base["Styles"] = value;
            }
        }

        /// <summary>
        /// Optional; when left out, the getter still returns an element whose
        /// ElementInformation.IsPresent is false, and the factory checks this before using the
        /// default provider type.
        /// </summary>
        [ConfigurationProperty("AppInfoProvider", IsRequired = false)]
        public MenuLogicElement AppInfoProvider
        {
            get
            {
                return ((MenuLogicElement)base["AppInfoProvider"]);
            }
            set
            {
                base["AppInfoProvider"] = value;
            }
        }

        /// <summary>
        /// Required, so loading a section that lacks a Loader element fails with a configuration
        /// error.
        /// </summary>
        [ConfigurationProperty("Loader", IsRequired = true)]
        public MenuLogicElement Loader
        {
            get
            {
                return ((MenuLogicElement)base["Loader"]);
            }
            set
            {
                base["Loader"] = value;
            }
        }

        /// <summary>
        /// Required as well; a section without LoadingStrategy fails to load.
        /// </summary>
        [ConfigurationProperty("LoadingStrategy", IsRequired = true)]
        public MenuLogicElement LoadingStrategy
        {
            get
            {
                return ((MenuLogicElement)base["LoadingStrategy"]);
            }
            set
            {
                base["LoadingStrategy"] = value;
            }
        }

        [ConfigurationProperty("RenderConstraint", IsRequired = false)]
        public MenuLogicElement RenderConstraint
        {
            get
            {
                return ((MenuLogicElement)base["RenderConstraint"]);
            }
            set
            {
                base["RenderConstraint"] = value;
            }
        }

        [ConfigurationProperty("Serializer", IsRequired = false)]
        public MenuLogicElement Serializer
        {
            get
            {
                return ((MenuLogicElement)base["Serializer"]);
            }
            set
            {
                base["Serializer"] = value;
            }
        }

        [ConfigurationProperty("Cache", IsRequired = false)]
        public MenuLogicElement Cache
        {
            get
            {
                return ((MenuLogicElement)base["Cache"]);
            }
            set
            {
                base["Cache"] = value;
            }
        }
    }

    /// <summary>
    /// Style settings kept as plain strings; this class neither parses nor validates them.
    /// </summary>
    public class MenuStylesElement : ConfigurationElement
    {
        [ConfigurationProperty("BackgroundImage", IsRequired = false)]
        public string BackgroundImage
        {
            get
            {
                return ((String)base["BackgroundImage"]);
            }
            set
            {
                base["BackgroundImage"] = value;
            }
        }

        [ConfigurationProperty("CssClass", IsRequired = false)]
        public string CssClass
        {
            get
            {
                return ((String)base["CssClass"]);
            }
            set
            {
                base["CssClass"] = value;
            }
        }

        [ConfigurationProperty("SubMenuCssClass", IsRequired = false)]
        public string SubMenuCssClass
        {
            get
            {
                return ((String)base["SubMenuCssClass"]);
            }
            set
            {
                base["SubMenuCssClass"] = value;
            }
        }

        [ConfigurationProperty("MenuItemTextCssClass", IsRequired = false)]
        public string MenuItemTextCssClass
        {
            get
            {
                return ((String)base["MenuItemTextCssClass"]);
            }
            set
            {
                base["MenuItemTextCssClass"] = value;
            }
        }

        /// <summary>
        /// Stored as a string, unlike the TableItemStyle type that the web menu control interface
        /// uses for the same setting.
        /// </summary>
        [ConfigurationProperty("SelectedMenuItemStyle", IsRequired = false)]
        public string SelectedMenuItemStyle
        {
            get
            {
                return ((String)base["SelectedMenuItemStyle"]);
            }
            set
            {
                base["SelectedMenuItemStyle"] = value;
            }
        }

        [ConfigurationProperty("UnselectedMenuItemStyle", IsRequired = false)]
        public string UnselectedMenuItemStyle
        {
            get
            {
                return ((String)base["UnselectedMenuItemStyle"]);
            }
            set
            {
                base["UnselectedMenuItemStyle"] = value;
            }
        }
    }
}
