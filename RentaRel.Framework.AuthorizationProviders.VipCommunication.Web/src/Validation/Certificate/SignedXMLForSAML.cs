/*
 * Customizes how SignedXml resolves a signature's reference ID. A match can only be the first
 * child of the first RequestedSecurityToken element, and only when that child is an Assertion, the
 * document holds exactly one Assertion element, and its AssertionID or ID attribute equals the
 * requested value. Every other case returns null, so the reference is not resolved.
 */
using System.Security.Cryptography.Xml;
using System.Xml;

namespace RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.Validation.Certificate
{
    public class SignedXMLForSAML : SignedXml
    {
        public SignedXMLForSAML() : base()
        {
        }

        public SignedXMLForSAML(XmlDocument a_document) : base(a_document)
        {         
        }

        public SignedXMLForSAML(XmlElement a_elem)
            : base(a_elem)
        {
        }

        public override XmlElement GetIdElement(XmlDocument a_document, string a_idValue)
        {
            if (a_document == null || string.IsNullOrEmpty(a_idValue))
            {
                return null;
            }

            var l_reqSecurityToken = (XmlElement)a_document.GetElementsByTagName("RequestedSecurityToken")[0].FirstChild;

            if (l_reqSecurityToken.LocalName != "Assertion")
            {
                return null;
            }

            // Counting Assertion elements in any namespace rejects a document that holds a second
            // assertion next to the referenced one.
            if (a_document.GetElementsByTagName("Assertion", "*").Count != 1)
            {
                return null;
            }

            if (l_reqSecurityToken.GetAttribute("AssertionID") != a_idValue &&
                l_reqSecurityToken.GetAttribute("ID") != a_idValue)
            {
                return null;
            }

            return l_reqSecurityToken;
        }
    }
}
