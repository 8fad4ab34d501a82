/*
 * Node of the menu tree, marked for both binary and data-contract serialization. Everything except
 * ApplicationName is set only at construction, and each instance gets a fresh Guid Id that keys
 * its redirect entry. ApplicationName is not a DataMember, so data-contract serialization leaves
 * it out.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace RentaRel.Identity.Provider.WebControls.Impl {
    [Serializable]
    [DataContract(Name = "WebMenuItem", Namespace = "http://rentarel.example/UserIntegrationModule")]
    public class WebMenuItem {
        [DataMember]
        public Guid Id { get; private set; }
        [DataMember]
        public string Text { get; private set; }
        [DataMember]
        public Collection<WebMenuItem> ChildItems { get; private set; }
        [DataMember]
        public string Tooltip { get; private set; }
        [DataMember]
        public Uri Url { get; private set; }
        [DataMember]
        public string HandlerAddress { get; private set; }
        [DataMember]
        public Collection<string> Roles { get; private set; }

        public string ApplicationName { get; set; }

        private WebMenuItem() { }

        public WebMenuItem(string aText, Collection<WebMenuItem> aChildMenuItems, string aTooltip, Uri aUrl, string aHadlerAddress, Collection<string> aRoles) {
            Text = aText;
            Tooltip = aTooltip;
            Url = aUrl;
            ChildItems = aChildMenuItems;
            // A new Guid per construction means that parsing the same XML twice gives different
            // Ids.
            Id = Guid.NewGuid();
            HandlerAddress = aHadlerAddress;
            Roles = aRoles;
        }
    }
}
