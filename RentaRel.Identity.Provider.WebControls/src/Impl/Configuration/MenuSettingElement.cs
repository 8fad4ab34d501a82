/*
 * One key/value entry of the menu settings. Both attributes are required, and the key identifies
 * the entry within MenuSettingsCollection.
 */
using System.Configuration;

namespace RentaRel.Identity.Provider.WebControls.Impl.Configuration {
    public class MenuSettingElement : ConfigurationElement {
        public MenuSettingElement() {
        }

        [ConfigurationProperty("key", IsKey = true, IsRequired = true)]
        public string Key {
            get { return (string)this["key"]; }
            set { this["key"] = value; }
        }

        [ConfigurationProperty("value", IsKey = false, IsRequired = true)]
        public string Value {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }

        /// <summary>
        /// Returns only the value, so formatting an entry as a string shows its setting rather than
        /// the type name.
        /// </summary>
        public override string ToString() {
            return Value;
        }
    }
}
