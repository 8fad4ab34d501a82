/*
 * Reads from application configuration how many days pass before a user's password expires. The
 * configuration system passes the section node to Create, and the instance keeps the element's raw
 * text. DaysBeforeExpiration fetches that section and parses the text, falling back to 30 days
 * when the section, the element or a valid integer is missing.
 */
using System;
using System.Configuration;
using System.Xml;
using RentaRel.Identity.Provider.ServiceLayer.Account.Resource;

namespace Account.ServiceLayer.Utils
{
    public class PasswordAuthenticationConfig : IConfigurationSectionHandler
    {
        #region Members
        private const String SECTION = "PasswordAuthenticationConfig";
        private const String ELEMENT = "DaysBeforeExpiration";
        private const int m_defaultValue = 30;

        /// <summary>
        /// Raw element text, or null when the element is absent.
        /// </summary>
        private readonly String m_days;

        private int Days
        {
            get
            {
                int result;
                // For example "45" gives 45 and "-5" gives -5, while "abc" or null gives 30.
                if (Int32.TryParse(m_days, out result))
                    return result;
                return m_defaultValue;
            }
        }
        #endregion

        #region Constructors

        internal PasswordAuthenticationConfig() { }

        internal PasswordAuthenticationConfig(object parent, object configContext, XmlNode section)
        {
            try
            {
                // The XmlNode indexer returns the first child element with this name, or null.
                var resultNode = section[ELEMENT];
                if (resultNode != null)
                    m_days = resultNode.InnerText;
            }
            catch (Exception e)
            {
                throw new ConfigurationErrorsException(PolishResource.ConfigurationException, e, section);
            }
        }
        #endregion
        #region Interface methods
        public object Create(object parent, object configContext, XmlNode section)
        {
            return new PasswordAuthenticationConfig(parent, configContext, section);
        }
        #endregion


        #region Properties

        /// <summary>
        /// Liczba dni po ktorych haslo uzytkownika ulega przedawnieniu 
        /// </summary>
        public static int DaysBeforeExpiration
        {   
            get 
            {
                // The as-cast yields null when the section is not declared or its handler returns
                // another type, and that leads to the default.
                var section = ConfigurationManager.GetSection(SECTION) as PasswordAuthenticationConfig;    
                if(section!=null)
                    return section.Days;
                return m_defaultValue;
            }
        }

        #endregion
    }
}
