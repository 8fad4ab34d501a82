/*
 * Reads the required mode attribute of the ViewException element and exposes it as a ViewMode.
 */
using System;
using System.Configuration;

namespace VExceptionHandler.Configuration
{
    class ViewExceptionElement : ConfigurationElement
    {
        internal enum ViewMode
        {
            ONLY_MESSAGE = 0,
            DETAILS = 1,
            SIMPLE_MESSAGE = 2
        }

       
        /// <summary>
        /// Matches only the exact, case-sensitive names DETAILS and SIMPLE_MESSAGE. Every other
        /// string, for example lowercase details, yields ONLY_MESSAGE.
        /// </summary>
        private ViewMode ConvertToEnum(String value)
        {
            if (value == ViewMode.DETAILS.ToString())
                return ViewMode.DETAILS;
            else if (value == ViewMode.SIMPLE_MESSAGE.ToString())
                return ViewMode.SIMPLE_MESSAGE;
            else
                return ViewMode.ONLY_MESSAGE;

        }

        [ConfigurationProperty("mode", IsKey = false, IsRequired = true)]
        private String _Mode
        {
            get
            {
                return (String)this["mode"];
            }
        }

        public ViewMode Mode
        {
            get
            {
                return ConvertToEnum(_Mode);
            }
        }

    }
}
