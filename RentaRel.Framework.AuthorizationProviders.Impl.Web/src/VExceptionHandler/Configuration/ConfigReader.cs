/*
 * Binds the VExceptionHandler configuration section and exposes its Logger, SaveException,
 * AfterException and ViewException child elements to the exception handler through the static
 * Instance.
 */
using System.Configuration;

namespace VExceptionHandler.Configuration
{
    class ConfigReader : ConfigurationSection
    {
        private const string SECTION_NAME = "VExceptionHandler";

        [ConfigurationProperty("Logger")]
        internal LoggerElement Logger
        {
            get
            {
                return (LoggerElement) this["Logger"];
            }
        }

        [ConfigurationProperty("SaveException")]
        internal SaveExceptionElement SaveException
        {
            get
            {
                return (SaveExceptionElement)this["SaveException"];
            }
        }

        [ConfigurationProperty("AfterException")]
        internal AfterExceptionElement AfterException
        {
            get
            {
                return (AfterExceptionElement)this["AfterException"];
            }
        }

        [ConfigurationProperty("ViewException")]
        internal ViewExceptionElement ViewException
        {
            get
            {
                return (ViewExceptionElement)this["ViewException"];
            }
        }


        /// <summary>
        /// Looks the section up on every access and returns null when it is absent or of another
        /// type. Callers that read modes through Instance therefore require the section to be
        /// configured.
        /// </summary>
        internal static ConfigReader Instance
        {
            get
            {
                return ConfigurationManager.GetSection(SECTION_NAME) as ConfigReader;
            }
        }
    }
}
