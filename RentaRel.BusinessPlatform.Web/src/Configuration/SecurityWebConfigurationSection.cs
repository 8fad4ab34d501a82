/*
 * Defines the security configuration section that the Web provider loads: session-abandon and
 * page-rights switches, session fixation prevention, and a ControlSecurity collection of
 * per-control content encoding flags keyed by control name. Lookups for controls without an entry
 * default to encoding the content.
 */
using System.Configuration;
using RentaRel.BusinessPlatform.Common.Web.Security;
using RentaRel.Framework.Mvc.ConfigurationSections;

namespace RentaRel.BusinessPlatform.Web.Configuration
{
    /// <summary>
    /// Sekcja zawierająca konfigurację modułu bezpieczeństwa
    /// </summary>
    internal sealed class SecurityWebConfigurationSection : SecurityMvcWebConfigurationSection
    {
        #region Pola

        /// <summary>
        /// Określa czy wygenerowanie wyjątku w db spowoduje anulowanie sesji użytkownika
        /// </summary>
        [ConfigurationProperty("SessionAbandonAfterException")]
        public ContextBoolean SessionAbandonAfterException
        {
            get
            {
                return (ContextBoolean)this["SessionAbandonAfterException"];
            }
            set
            {
                this["SessionAbandonAfterException"] = value;
            }
        }

        /// <summary>
        /// Określa czy wygenerowanie wyjątku związanego z naruszeniem uprawnień spowoduje anulowanie sesji użytkownika
        /// </summary>
        [ConfigurationProperty("SessionAbandonAfterAccessViolation")]
        public ContextBoolean SessionAbandonAfterAccessViolation
        {
            get
            {
                return (ContextBoolean)this["SessionAbandonAfterAccessViolation"];
            }
            set
            {
                this["SessionAbandonAfterAccessViolation"] = value;
            }
        }

        /// <summary>
        /// Określa czy VBP powinny zapobiegać ataczkom SessionFixation Attack
        /// </summary>
        [ConfigurationProperty("SessionFixationPrevention")]
        public bool SessionFixationPrevention
        {
            get
            {
                return (bool)this["SessionFixationPrevention"];
            }
            set
            {
                this["SessionFixationPrevention"] = value;
            }
        }

        /// <summary>
        /// Określa czy wyowałanie strony z adresu powinno skutkować sprawdzeniem uprawnień na tej stronie
        /// </summary>
        [ConfigurationProperty("VerifyPageRights")]
        public ContextBoolean VerifyPageRights
        {
            get
            {
                return (ContextBoolean)this["VerifyPageRights"];
            }
            set
            {
                this["VerifyPageRights"] = value;
            }
        }

        /// <summary>
        /// Określa kontrolki oraz ich ustawienia bezpieczeństwa zdefiniowane w trakcie implementacji
        /// </summary>
        [ConfigurationProperty("ControlSecurity", IsRequired = false)]
        public ControlSecurityCollection ControlSecurity
        {
            get
            {
                return (ControlSecurityCollection)this["ControlSecurity"];
            }
        }

        /// <summary>
        /// BaseGet by name yields null for an unknown key, which equals
        /// default(ControlSecurityElement), so the method returns true; an entry with
        /// EncodeContent="false" returns false.
        /// </summary>
        public bool ControlEncodeContent(string a_key)
        {
            if (ControlSecurity[a_key] == default(ControlSecurityElement))
            {
                return true;
            }
            else
            {
                return ControlSecurity[a_key].ContentEncoding;
            }
        }

        /// <summary>
        /// Same rule keyed by typeof(T).FullName, so the configured ControlName must be the
        /// namespace-qualified type name.
        /// </summary>
        public bool ControlEncodeContent<T>()
        {
            if (ControlSecurity[typeof(T).FullName] == default(ControlSecurityElement))
            {
                return true;
            }
            else
            {
                return ControlSecurity[typeof(T).FullName].ContentEncoding;
            }
        }
        #endregion
    }

    /// <summary>
    /// Element collection whose items are ControlSecurityElement instances keyed by ControlName; it
    /// keeps the default add/remove/clear map type, so entries are written as add elements.
    /// </summary>
    internal sealed class ControlSecurityCollection : ConfigurationElementCollection
    {
        public ControlSecurityElement this[string name] => (ControlSecurityElement)BaseGet(name);

        /// <summary>
        /// The setter replaces an item in place: it removes any element already at that index, then
        /// inserts the new one at the same position.
        /// </summary>
        public ControlSecurityElement this[int index]
        {
            get
            {
                return (ControlSecurityElement)BaseGet(index);
            }
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }

                BaseAdd(index, value);
            }
        }
        /// <summary>
        /// Called by the configuration system for each entry it reads, so every parsed element is a
        /// ControlSecurityElement and the cast in GetElementKey holds.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new ControlSecurityElement();
        }

        /// <summary>
        /// The key is the element's ControlName, which is what lets the string indexer find an
        /// entry by that name.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return (element as ControlSecurityElement).ControlName;
        }
    }

    /// <summary>
    /// One entry of the collection: a required control name and a required flag saying whether that
    /// control's content is encoded.
    /// </summary>
    internal sealed class ControlSecurityElement : ConfigurationElement
    {
        [ConfigurationProperty("ControlName", IsRequired = true)]
        public string ControlName
        {
            get { return this["ControlName"] as string; }
            set { this["ControlName"] = value; }
        }

        /// <summary>
        /// The XML attribute is EncodeContent although the property is named ContentEncoding;
        /// configuration files must use the attribute name.
        /// </summary>
        [ConfigurationProperty("EncodeContent", IsRequired = true)]
        public bool ContentEncoding
        {
            get
            {
                return (bool)this["EncodeContent"];
            }
            set
            {
                this["EncodeContent"] = value;
            }
        }
    }
}
