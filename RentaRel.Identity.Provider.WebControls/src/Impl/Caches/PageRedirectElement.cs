/*
 * Records where a menu item's key leads: its URL, the name of its top-level menu used as
 * application title, and its handler address. Each record is stored in MenuItemsCache under the
 * item's Id.
 */
using System;

namespace RentaRel.Identity.Provider.WebControls.Impl.Caches {
    [Serializable]
    public class PageRedirectElement {
        public Uri Url {
            get;
            set;
        }

        public string AppTitle {
            get;
            set;
        }

        public string HandlerAddress {
            get;
            set;
        }

        private PageRedirectElement() {
        }

        public PageRedirectElement(Uri aUrl, string aAppTitle, string aHandlerAddress) {
            Url = aUrl;
            AppTitle = aAppTitle;
            HandlerAddress = aHandlerAddress;
        }
    }
}
