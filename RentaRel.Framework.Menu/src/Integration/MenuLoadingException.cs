/*
 * Exception raised when the menu cannot be loaded, with the usual constructor set, including the
 * serialization constructor that goes with the Serializable attribute.
 */
using System;
using System.Runtime.Serialization;

namespace RentaRel.Framework.Menu.Integration
{
    [Serializable]
    public class MenuLoadingException : Exception
    {
        public MenuLoadingException(string a_message) : base(a_message) { }
        public MenuLoadingException() { }

        /// <summary>
        /// Lets the runtime rebuild the exception from serialized data.
        /// </summary>
        protected MenuLoadingException(SerializationInfo a_info, StreamingContext a_ctx) : base(a_info, a_ctx) {}

        public MenuLoadingException(String a_text, Exception a_exception)
                : base(a_text, a_exception)
        { }
    }
}
