/*
 * Reads the required mode attribute of the SaveException element and exposes it as a SaveMode.
 */
using System;
using System.Configuration;

namespace VExceptionHandler.Configuration
{
    class SaveExceptionElement : ConfigurationElement
    {
        internal enum SaveMode
        {
            ALWAYS = 0,
            BY_CONFIRMATION = 1
        }

        /// <summary>
        /// Only the exact, case-sensitive text BY_CONFIRMATION selects confirmation. Any other
        /// value, including a misspelling, falls back to ALWAYS.
        /// </summary>
        private SaveMode ConvertToEnum(String value)
        {
            if (value == SaveMode.BY_CONFIRMATION.ToString())
                return SaveMode.BY_CONFIRMATION;
            else
                return SaveMode.ALWAYS;

        }
        
        [ConfigurationProperty("mode", IsKey = false, IsRequired = true)]
        private String _Mode
        {
            get
            {
                return (String) this["mode"];
            }
        }

        public SaveMode Mode
        {
            get
            {
                return ConvertToEnum(_Mode);
            }
        }
    }
}
