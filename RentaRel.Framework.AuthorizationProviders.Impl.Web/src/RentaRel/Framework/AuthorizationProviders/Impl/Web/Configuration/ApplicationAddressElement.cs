/*
 * Binds a configuration element whose single required url attribute holds an application address,
 * read and written through ApplicationAddress.
 */
using System;
using System.Configuration;

namespace RentaRel.Framework.AuthorizationProviders.Impl.Web.Configuration
{
    public class ApplicationAddressElement : ConfigurationElement
    {

        [ConfigurationProperty("url", IsKey = false, IsRequired = true)]
        public String ApplicationAddress
        {
            get
            {
                return (String)this["url"];
            }
            set
            {
                this["url"] = value;
            }
        }
    }
}
