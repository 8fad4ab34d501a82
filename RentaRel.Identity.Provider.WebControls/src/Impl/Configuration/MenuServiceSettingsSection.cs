/*
 * Maps the "menuService" configuration section: a required default provider name, a providers list
 * that MenuService instantiates, and a keyed settings collection. The static accessor reads the
 * section once and keeps it. If the section is missing, it returns null and repeats the lookup on
 * the next call.
 */
using System.Configuration;

namespace RentaRel.Identity.Provider.WebControls.Impl.Configuration {
    public class MenuServiceSettingsSection : ConfigurationSection {
        private static MenuServiceSettingsSection Sm_section;

        [ConfigurationProperty("defaultProvider", IsRequired = true)]
        public string DefaultProvider {
            get { return (string)this["defaultProvider"]; }
            set { this["defaultProvider"] = value; }
        }

        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers {
            get { return (ProviderSettingsCollection)this["providers"]; }
        }


        [ConfigurationProperty("settings", IsDefaultCollection = false)]
        public MenuSettingsCollection MenuSettings {
            get { return (MenuSettingsCollection)this["settings"]; }
        }


        public static MenuServiceSettingsSection MenuServiceSettingsConfiguration {
            get {
                if (Sm_section == null) {
                    Sm_section = ConfigurationManager.GetSection("menuService") as MenuServiceSettingsSection;
                }
                return Sm_section;
            }
        }
    }
}
