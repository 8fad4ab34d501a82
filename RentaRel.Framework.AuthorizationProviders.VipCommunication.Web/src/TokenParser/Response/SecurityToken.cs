/*
 * Builds a SecurityToken from a SAML response string. It strips XML comments and then walks the
 * document with a forward-only XmlReader. The walk takes the issuer and issue time from the
 * assertion start element, the validity bounds from the conditions element, and every text node
 * inside an attribute element as a claim named by that attribute's name. The original string is
 * kept in TokenContent. Element and attribute names come from Consts.SAMLToken.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Specialized;
using System.Linq;
using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web;
using Consts = RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts;

namespace RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response
{
    public class SecurityToken
    {
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
        public string IssuedBy { get; set; }
        public DateTime? IssuingDateTime { get; set; }
        public NameValueCollection Claims { get; private set; }
        public string TokenContent { get; set; }

        private SecurityToken() { }
   

        internal static SecurityToken CreateRequestedSecurityToken(XmlReader a_xr)
        {
            var result = new SecurityToken();
            // The constructor is private, so every instance comes through this factory and Claims
            // is never null, even when the token has no attribute elements.
            result.Claims = new NameValueCollection();

            while (a_xr.Read())
            {
                if (a_xr.LocalName == Consts.SAMLToken.Assertion.AssertionSectionName &&
                    a_xr.IsStartElement()) //read issuedBy and IssuingDateTime
                {
                    result.IssuedBy = a_xr.GetAttribute(Consts.SAMLToken.Assertion.IssuerName);
                    // Convert.ToDateTime returns DateTime.MinValue for a missing (null) attribute
                    // rather than leaving the nullable property null.
                    result.IssuingDateTime = Convert.ToDateTime(a_xr.GetAttribute(Consts.SAMLToken.Assertion.IssuerDate));
                }

                if (a_xr.LocalName == Consts.SAMLToken.Conditions.ConditionsSectionName &&
                   a_xr.IsStartElement()) //read ValidFrom and ValidTo
                {
                    result.ValidFrom = Convert.ToDateTime(a_xr.GetAttribute(Consts.SAMLToken.Conditions.ValidFrom));
                    result.ValidTo = Convert.ToDateTime(a_xr.GetAttribute(Consts.SAMLToken.Conditions.ValidTo));
                }

                if (a_xr.LocalName == Consts.SAMLToken.Attribute.AttributeSectionName &&
                    a_xr.IsStartElement()) //read user claims
                {
                    String l_attrValue = a_xr.GetAttribute(Consts.SAMLToken.Attribute.AttributeName);
                    // This inner loop reads up to the attribute's end element, so the outer loop
                    // resumes after it. Several text nodes under one attribute add several values
                    // under the same claim name.
                    while (a_xr.Read())
                    {
                        if (a_xr.NodeType == XmlNodeType.Text)
                        {
                            result.Claims.Add(l_attrValue, a_xr.Value);
                        }
                        if (a_xr.NodeType == XmlNodeType.EndElement &&
                            a_xr.LocalName == Consts.SAMLToken.Attribute.AttributeSectionName)
                            break;
                    }
                }
            }
            return result;
        }

        public static SecurityToken CreateRequestedSecurityToken(String a_responseTokenContent)
        {
            XDocument l_xDoc = XDocument.Parse(a_responseTokenContent, LoadOptions.PreserveWhitespace);
            // With comments removed, text that a comment had split in two is serialized as one run
            // and read back as a single claim value.
            l_xDoc.DescendantNodes().OfType<XComment>().Remove();

            // The reader parses the re-serialized document, not the original string. The untouched
            // input is stored separately in TokenContent.
            var result = CreateRequestedSecurityToken(XmlReader.Create(new System.IO.StringReader(l_xDoc.ToString())));
            result.TokenContent = a_responseTokenContent;

            return result;
        }
    }
}
