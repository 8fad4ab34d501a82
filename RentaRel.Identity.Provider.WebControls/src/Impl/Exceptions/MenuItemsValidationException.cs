/*
 * Exception raised when menu XML fails validation; its message is the XML text itself.
 */
using System;

namespace RentaRel.Identity.Provider.WebControls.Impl.Exceptions {
    public class MenuItemsValidationException : Exception {
        
        public MenuItemsValidationException(string aMessage) : base(aMessage) {
        }
    }
}
