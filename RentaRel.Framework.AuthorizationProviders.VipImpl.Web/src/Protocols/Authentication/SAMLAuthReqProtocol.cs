/*
 * Builds the outgoing authentication request. GetRequest turns a RequestSecurityToken into XML,
 * and CreateSignedXml attaches an enveloped XML signature made with the provider's request
 * certificate and returns the document as a string. The certificate is read from the injected
 * provider on each request.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Certificates;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Protocol;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Protocols.Authentication
{
    public class SAMLAuthReqProtocol : IProtocolGenerate
    {
        private readonly ICertificateProvider _certProvider;

        public SAMLAuthReqProtocol(ICertificateProvider a_certProvider) {
            _certProvider = a_certProvider;
        }

        

        public string GetRequest(RequestSecurityToken a_requestSecurityToken) {
            XmlDocument xDoc = a_requestSecurityToken.XmlData;
            // IssuedBy must be an absolute URI, or the Uri constructor throws before any signing.
            return CreateSignedXml(xDoc,new Uri( a_requestSecurityToken.IssuedBy));
        }

        private string CreateSignedXml(XmlDocument a_xmlDoc, Uri a_appUri)
        {
            try {
                    XmlElement xElem = GetCertSignature(_certProvider.CertificateForRequest, a_xmlDoc).GetXml();
                    a_xmlDoc.DocumentElement.AppendChild(xElem);
                    // The signature element goes under the root element, and the serialized text
                    // then has every double quote turned into a single quote.
                    return a_xmlDoc.InnerXml.Replace("\"", "'");

                }
            catch (CryptographicException) {
                    throw;
                }
        }

        private static SignedXml GetCertSignature(System.Security.Cryptography.X509Certificates.X509Certificate2 a_cert, XmlDocument a_xmlDoc)
        {
            a_xmlDoc.PreserveWhitespace = false;
            SignedXml signedXml = new SignedXml(a_xmlDoc);
            KeyInfo keyInfo = new KeyInfo();
            // The signer's certificate is carried inside KeyInfo, so the message includes the
            // certificate for the verifying key.
            keyInfo.AddClause(new KeyInfoX509Data(a_cert));
            signedXml.KeyInfo = keyInfo;
            signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments";

            // The cast requires the certificate's private key to be exposed as
            // RSACryptoServiceProvider; any other key type throws InvalidCastException.
            var m_Key = (RSACryptoServiceProvider)a_cert.PrivateKey;
            signedXml.SigningKey = m_Key;
            Reference reference = new Reference();
            // An empty reference URI signs the whole document, and the enveloped transform leaves
            // the signature element itself out of the digest.
            reference.Uri = string.Empty;
            var transformation = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(transformation);
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            
            return signedXml;
        }
    }
}
