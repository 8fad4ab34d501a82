/*
 * Maps the log-on, log-off and change-password redirect targets of a configuration section to
 * child elements, each an ApplicationAddressElement with one required url attribute.
 */
using System.Configuration;

namespace RentaRel.Framework.AuthorizationProviders.Impl.Web.Configuration
{
    public class RedirectAuthorizationProviderConfigurationSection : ConfigurationSection
    {

        /// <summary>
        /// The element names here must match the configuration file exactly, because
        /// SimpleAuthorizationProviderWeb reads ApplicationAddress from each of these three
        /// properties without checking for null.
        /// </summary>
        [ConfigurationProperty("LogOnApplicationUrl")]
        public ApplicationAddressElement LogOnApplicationUrlItem
        {
            get
            {
                return (ApplicationAddressElement)this["LogOnApplicationUrl"];
            }
            set
            {
                this["LogOnApplicationUrl"] = value;
            }
        }

        [ConfigurationProperty("LogOffApplicationUrl")]
        public ApplicationAddressElement LogOffApplicationUrlItem
        {
            get
            {
                return (ApplicationAddressElement)this["LogOffApplicationUrl"];
            }
            set
            {
                this["LogOffApplicationUrl"] = value;
            }
        }

        [ConfigurationProperty("ChangePasswordApplicationUrl")]
        public ApplicationAddressElement ChangePasswordApplicationUrlItem
        {
            get
            {
                return (ApplicationAddressElement)this["ChangePasswordApplicationUrl"];
            }
            set
            {
                this["ChangePasswordApplicationUrl"] = value;
            }
        }
    }
}
