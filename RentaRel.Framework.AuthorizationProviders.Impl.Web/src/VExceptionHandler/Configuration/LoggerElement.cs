/*
 * Binds the required name attribute of the Logger element in the exception handler's configuration
 * section.
 */
using System;
using System.Configuration;
using RentaRel.Framework.Log;

namespace VExceptionHandler.Configuration
{
    class LoggerElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = false, IsRequired = true)]
        public String Name
        {
            get
            {
                return (String)this["name"];
            }
        }
    }
}
