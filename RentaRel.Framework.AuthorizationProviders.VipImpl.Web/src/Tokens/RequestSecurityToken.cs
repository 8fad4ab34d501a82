/*
 * Holds the issuer and relay state of an outgoing request and renders them as a small XML document
 * whose element names come from RequestToken constants.
 */
using System;
using System.Security;
using System.Text;
using System.Xml;
using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.SAMLToken;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens
{
    [Serializable]
    public class RequestSecurityToken
    {
        public string IssuedBy { get; set; }
        public string RelayState { get; set; }

        public RequestSecurityToken(string a_issuedBy, string a_relayState)
        {
            IssuedBy = a_issuedBy;
            RelayState = a_relayState;
        }

        public XmlDocument XmlData
        {
            get
            {
                // Each read builds a new XmlDocument, so changes to IssuedBy or RelayState show up
                // on the next read, and signing one result leaves later reads untouched.
                XmlDocument xDoc = new XmlDocument();
                var tokenData = new StringBuilder();
                tokenData.Append("<?xml version=\"1.0\"?>");
                tokenData.Append("\n");

                tokenData.AppendFormat("<{0}>\n", RequestToken.RequestTokenRootNode);
                // SecurityElement.Escape turns XML special characters into entities, so the values
                // cannot break the markup before LoadXml parses it.
                tokenData.AppendFormat("<{0}>{1}</{0}>", RequestToken.IssuedBy, SecurityElement.Escape(IssuedBy));
                tokenData.Append("\n");
                tokenData.AppendFormat("<{0}>{1}</{0}>\n", RequestToken.RelayState, SecurityElement.Escape(RelayState));
                tokenData.AppendFormat("</{0}>\n", RequestToken.RequestTokenRootNode);

                xDoc.LoadXml(tokenData.ToString());
                return xDoc;
            }
        }
    }
}
