/*
 * Element under WebControlConfig's WebSectionUserSessionIdManager entry, holding a single required
 * DataProvider string read from the configuration file.
 */
using System;
using System.Configuration;

namespace RentaRel.Framework.Web.Core.Configuration.WebControlSections
{
    public class WebSectionUserSessionIdManagerConfig : ConfigurationElement
    {
        [ConfigurationProperty("DataProvider", IsRequired = true)]
        public String DataProvider
        {
            get { return this["DataProvider"] as String; }
        }
    }
}
