/*
 * Reads from application configuration how many past passwords are kept in a user's password
 * history. Create builds an instance from the section node and keeps the element's raw text.
 * NumberOfPasswordsInHistory parses that text on each read and returns 10 when the element is
 * missing or not an integer, as it also does for the parameterless constructor.
 */
using System;
using System.Configuration;
using System.Xml;
using RentaRel.Identity.Provider.ServiceLayer.Account.Resource;

namespace Account.ServiceLayer.Utils
{
    public class PasswordHistoryConfig : IConfigurationSectionHandler
    {
        private const string SECTION = "PasswordHistoryConfig";
        private const string ELEMENT = "NumberOfPasswordsInHistory";
        private const int DEFAULT_NUMBER_OF_PASSWORDS = 10;

        private readonly string m_number;

        public int NumberOfPasswordsInHistory
        {
            get
            {
                int num;
                // TryParse accepts a sign and surrounding whitespace, so " 0 " gives 0 and "-3"
                // gives -3; only text it cannot parse falls back.
                bool result = Int32.TryParse(m_number, out num);
                if (result == false)
                    return DEFAULT_NUMBER_OF_PASSWORDS;
                return num;
            }
        }

        public PasswordHistoryConfig() { }

        public PasswordHistoryConfig(object a_parent, object a_configContext, XmlNode a_section)
        {
            try
            {
                var resultNode = a_section[ELEMENT];
                if (resultNode != null)
                    m_number = resultNode.InnerText;
            }
            catch (Exception e)
            {
                throw new ConfigurationErrorsException(PolishResource.ConfigurationException, e, a_section);
            }
        }

        public object Create(object parent, object configContext, XmlNode section)
        {
            return new PasswordHistoryConfig(parent, configContext, section);
        }
    }
}
