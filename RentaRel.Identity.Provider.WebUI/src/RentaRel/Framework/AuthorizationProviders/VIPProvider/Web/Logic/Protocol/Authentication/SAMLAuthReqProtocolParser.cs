/*
 * Reads a SAML authentication request and records whether its XML signature is valid. The
 * constructor parses the request string twice. The first pass, with an XmlReader, builds
 * RequestSimpleToken. The second loads a whitespace-preserving XmlDocument for signature checking.
 * The token must be built first because its IssuedBy value selects the certificate from the
 * provider. The check accepts only a signature that is a direct child of the root and covers the
 * root element.
 */
using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.CertificateProvider;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Tokens;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Protocol.Authentication;

public class SAMLAuthReqProtocolParser
{
	public RequestSimpleToken RequestSimpleToken { get; set; }

	public SAMLAuthReqProtocolParser(ICertificateProvider a_CertificateProvider, string a_RequestContent)
	{
		RequestSimpleToken = RequestSimpleToken.CreateFrom(XmlReader.Create(new StringReader(a_RequestContent)));
		RequestSimpleToken.IsAuthenticated = ValidateTokenSignature(
			GetXmlData(a_RequestContent),
			a_CertificateProvider.GetCertifiacteForRequestByApplication(RequestSimpleToken.IssuedBy));
	}

	private static bool ValidateTokenSignature(XmlDocument a_doc, System.Security.Cryptography.X509Certificates.X509Certificate2 a_cert)
	{
		XmlElement root = a_doc.DocumentElement;
		SignedXml x = new SignedXml(a_doc);
		// If the root has no direct Signature child, null is passed here and LoadXml throws rather
		// than returning false.
		x.LoadXml(FindRootSignature(root));
		// Exactly one reference is required; zero or several make the request unauthenticated.
		if (x.SignedInfo.References.Count != 1)
			return false;
		Reference reference = (Reference)x.SignedInfo.References[0];
		string uri = reference.Uri;
		// An empty URI refers to the whole document. Otherwise it must have the form "#id" and
		// resolve to the root element. For example, "#_a1" passes only if GetIdElement(doc, "_a1")
		// is the DocumentElement.
		if (!string.IsNullOrEmpty(uri))
		{
			if (!uri.StartsWith("#") || x.GetIdElement(a_doc, uri.Substring(1)) != root)
				return false;
		}
		// Passing true checks only the signature value against the certificate's key, without
		// validating the certificate chain.
		return x.CheckSignature(a_cert, true);
	}

	private static XmlElement FindRootSignature(XmlElement a_root)
	{
		if (a_root == null)
			return null;
		// Only direct children of the root are searched, and the first Signature element in the
		// XML-DSig namespace wins.
		foreach (XmlNode node in a_root.ChildNodes)
		{
			XmlElement element = node as XmlElement;
			if (element != null && element.LocalName == "Signature" &&
				element.NamespaceURI == SignedXml.XmlDsigNamespaceUrl)
				return element;
		}
		return null;
	}

	private static XmlDocument GetXmlData(string a_RequestContent)
	{
		XmlDocument doc = new XmlDocument();
		// With no resolver, external resources referenced by the document are not fetched during
		// loading.
		doc.XmlResolver = null;
		// Whitespace must be kept, set before loading, or the canonicalised bytes differ from what
		// was signed and the check fails.
		doc.PreserveWhitespace = true;
		doc.Load(new StringReader(a_RequestContent));
		return doc;
	}
}
