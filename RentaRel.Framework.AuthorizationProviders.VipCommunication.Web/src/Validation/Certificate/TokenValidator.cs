/*
 * Checks the XML signature of a token string against a certificate loaded from a file, which may
 * be password protected. Each ValidateToken overload loads the token into an XmlDocument with
 * whitespace preserved, loads the certificate, and passes both to ValidateTokenSignature. That
 * method uses SignedXMLForSAML so that the signed reference can only resolve to the single
 * assertion. It then loads the first Signature element and verifies it against the certificate.
 */
using System;
using System.Xml;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web;

namespace RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.Validation.Certificate
{
    public static class TokenValidator
    {
        /// <summary>
        /// Validates the received token. Uses certificate file with sign key
        /// </summary>
        /// <param name="a_responseTokenContent">Token</param>
        /// <param name="a_certPath">Path to certificate file that contains sign key</param>
        /// <returns></returns>
        public static Boolean ValidateToken(String a_responseTokenContent, String a_certPath)
        {
            XmlDocument l_xDoc = new XmlDocument();
            // Must be set before Load, or the whitespace the signature covers is already gone.
            l_xDoc.PreserveWhitespace = true;
            l_xDoc.Load(new StringReader(a_responseTokenContent));

            // The XML is parsed before the certificate file is opened, so malformed token XML
            // throws before any file access.
            return ValidateTokenSignature(l_xDoc, GetCertificateFromFile(a_certPath));
        }

        /// <summary>
        /// Validates the received token. Uses certificate file with sign key where certificate file has restricted access
        /// </summary>
        /// <param name="a_responseTokenContent">Token</param>
        /// <param name="a_certPath">>Path to certificate file that contains sign key</param>
        /// <param name="a_certPwd">Password to certificate file</param>
        /// <returns></returns>
        public static Boolean ValidateToken(String a_responseTokenContent, String a_certPath, String a_certPwd)
        {
            XmlDocument l_xDoc = new XmlDocument();
            // Must be set before Load, or the whitespace the signature covers is already gone.
            l_xDoc.PreserveWhitespace = true;
            l_xDoc.Load(new StringReader(a_responseTokenContent));

            return ValidateTokenSignature(l_xDoc, GetCertificateFromFile(a_certPath,a_certPwd));
        }

        /// <summary>
        /// Only the first element named Signature in the document is checked. Passing true to
        /// CheckSignature verifies the signature against the certificate's key alone and skips
        /// building or validating the certificate chain.
        /// </summary>
        static Boolean ValidateTokenSignature(XmlDocument a_doc, X509Certificate2 a_cert)
        {
            // Create a new SignedXml object and pass it the S4UResponse XML document.
            SignedXMLForSAML l_signedXml = new SignedXMLForSAML(a_doc);
            // Find the "Signature" node and create a new XmlNodeList object.
            XmlNodeList l_nodeList = a_doc.GetElementsByTagName("Signature");
            // Load the signature node.
            l_signedXml.LoadXml((XmlElement)l_nodeList[0]);
            // Check the signature and return the result.
            return l_signedXml.CheckSignature(a_cert, true);
        }


        /// <summary>
        /// Loads a certificate file that needs no password, such as one holding only a public key.
        /// </summary>
        static X509Certificate2 GetCertificateFromFile(String a_fileName)
        {

            return new X509Certificate2(a_fileName);
        }

        static X509Certificate2 GetCertificateFromFile(String a_fileName, String a_certPwd)
        {
            // MachineKeySet places any private key from the file in the machine key store rather
            // than the current user's store.
            return new X509Certificate2(a_fileName, a_certPwd, X509KeyStorageFlags.MachineKeySet);
        }
    }
}
