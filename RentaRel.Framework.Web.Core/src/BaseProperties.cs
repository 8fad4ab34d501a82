/*
 * Reads typed values from the application's appSettings configuration for derived classes,
 * creating one AppSettingsReader on first use and reusing it for later reads.
 */
namespace RentaRel.Framework.Web.Core
{
    using System.Configuration;

    public class BaseProperties
    {
        /// <summary>
        /// Shared by the three getters and null until the first of them runs.
        /// </summary>
        private AppSettingsReader m_appSettingsReader;

        protected int GetInt32(string a_strName)
        {
            if (m_appSettingsReader == null)
            {
                m_appSettingsReader = new AppSettingsReader();
            }
            // GetValue converts the setting text to the requested type and throws when the key is
            // missing or the text cannot be converted.
            return (int)m_appSettingsReader.GetValue(a_strName, typeof(int));
        }

        protected string GetString(string a_strName)
        {
            if (m_appSettingsReader == null)
            {
                m_appSettingsReader = new AppSettingsReader();
            }
            return (string)m_appSettingsReader.GetValue(a_strName, typeof(string));
        }

        protected bool GetBoolean(string a_strName)
        {
            if (m_appSettingsReader == null)
            {
                m_appSettingsReader = new AppSettingsReader();
            }
            return (bool)m_appSettingsReader.GetValue(a_strName, typeof(bool));
        }
    }
}
