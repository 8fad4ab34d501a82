/*
 * Binds the required redirectToPage attribute, which ExceptionHandler uses as the target of its
 * back and store buttons.
 */
using System;
using System.Configuration;

namespace VExceptionHandler.Configuration
{
    class AfterExceptionElement : ConfigurationElement
    {
        [ConfigurationProperty("redirectToPage", IsKey = false, IsRequired = true)]
        public String RedirectToPage
        {
            get
            {
                return (String)this["redirectToPage"];
            }
        }
    }
}
