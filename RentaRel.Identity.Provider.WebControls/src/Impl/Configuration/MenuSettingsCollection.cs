/*
 * Typed collection for the menu settings that creates MenuSettingElement children and keys them by
 * their Key attribute.
 */
using System.Configuration;

namespace RentaRel.Identity.Provider.WebControls.Impl.Configuration {
    [ConfigurationCollection(typeof(MenuSettingElement))]
    public class MenuSettingsCollection : ConfigurationElementCollection {
        protected override ConfigurationElement CreateNewElement() {
            return new MenuSettingElement();
        }
        protected override object GetElementKey(ConfigurationElement element) {
            // The string indexer below finds entries by this key.
            return ((MenuSettingElement)element).Key;
        }
        public MenuSettingElement this[int index] {
            get {
                return (MenuSettingElement)BaseGet(index);
            }
        }
        /// <summary>
        /// new hides the base string indexer; BaseGet returns null for a name that is not present.
        /// </summary>
        public new MenuSettingElement this[string settingName] {
            get {
                return (MenuSettingElement)BaseGet(settingName);
            }
        }
    }
}
