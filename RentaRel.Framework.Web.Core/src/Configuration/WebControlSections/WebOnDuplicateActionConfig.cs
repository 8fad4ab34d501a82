/*
 * Configuration element for the WebOnDuplicateActionConfig entry of WebControlConfig, exposing
 * only the required DataProvider attribute as a string.
 */
using System;
using System.Configuration;

namespace RentaRel.Framework.Web.Core.Configuration.WebControlSections
{
    public class WebOnDuplicateActionConfig : ConfigurationElement
    {
        [ConfigurationProperty("DataProvider", IsRequired = true)]
        public String DataProvider
        {
            get { return this["DataProvider"] as String; }
        }
    }
}
