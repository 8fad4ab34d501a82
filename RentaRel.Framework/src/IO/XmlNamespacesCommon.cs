/*
 * Holds the prefixes and URIs of the standard XML, XML Schema and WSDL/SOAP namespaces and
 * registers them on an XmlNamespaceManager so that XPath queries can use these prefixes. Callers
 * choose the schema set, the WSDL set, or both on one manager, since the prefixes don't overlap.
 */
using System.Xml;

namespace RentaRel.Framework.IO
{
public static class XmlNamespacesCommon
{
public const string XML_NS_PREFIX = "xml";
public const string XML_NS_URI = "http://www.w3.org/XML/1998/namespace";

public const string W3C_XML_SCHEMA_INSTANCE_NS_PREFIX = "xsi";
public const string W3C_XML_SCHEMA_INSTANCE_NS_URI = "http://www.w3.org/2001/XMLSchema-instance";

public const string W3C_XML_SCHEMA_NS_PREFIX = "xs";
public const string W3C_XML_SCHEMA_NS_URI = "http://www.w3.org/2001/XMLSchema";

public const string W3C_WSDL11_NS_PREFIX = "wsdl";
public const string W3C_WSDL11_NS_URI = "http://schemas.xmlsoap.org/wsdl/";

public const string W3C_WSDL20_NS_PREFIX = "wsdl2";
public const string W3C_WSDL20_NS_URI = "http://www.w3.org/ns/wsdl";

public const string W3C_WSDL_SOAP_PREFIX = "soap";
public const string W3C_WSDL_SOAP_URI = "http://schemas.xmlsoap.org/wsdl/soap/";

public const string W3C_WSDL_SOAPENC_PREFIX = "soapenc";
public const string W3C_WSDL_SOAPENC_URI = "http://schemas.xmlsoap.org/soap/encoding/";

public const string W3C_WSDL_MIME_PREFIX = "mime";
public const string W3C_WSDL_MIME_URI = "http://schemas.xmlsoap.org/wsdl/mime/";

public const string W3C_WSDL_SOAP12_PREFIX = "soap12";
public const string W3C_WSDL_SOAP12_URI = "http://schemas.xmlsoap.org/wsdl/soap12/";

public const string W3C_WSDL_HTTP_PREFIX = "http";
public const string W3C_WSDL_HTTP_URI = "http://schemas.xmlsoap.org/wsdl/http/";

/// <summary>
/// Lists all ten namespace URIs, in the same order as the constants above, covering both
/// registration groups.
/// </summary>
public static string[] XML_COMMON_NAMESPACE_URIS = new[]
{
XML_NS_URI,
W3C_XML_SCHEMA_INSTANCE_NS_URI,
W3C_XML_SCHEMA_NS_URI,
W3C_WSDL11_NS_URI,
W3C_WSDL20_NS_URI,
W3C_WSDL_SOAP_URI,
W3C_WSDL_SOAPENC_URI,
W3C_WSDL_MIME_URI,
W3C_WSDL_SOAP12_URI,
W3C_WSDL_HTTP_URI
};

public static void RegisterCommonNs(XmlNamespaceManager a_xmlNamespaceManager)
{
// Registers xml, xsi and xs. AddNamespace accepts the xml prefix only with its fixed W3C URI,
// which is the one passed here.
a_xmlNamespaceManager.AddNamespace(XML_NS_PREFIX, XML_NS_URI);
a_xmlNamespaceManager.AddNamespace(W3C_XML_SCHEMA_INSTANCE_NS_PREFIX, W3C_XML_SCHEMA_INSTANCE_NS_URI);
a_xmlNamespaceManager.AddNamespace(W3C_XML_SCHEMA_NS_PREFIX, W3C_XML_SCHEMA_NS_URI);
}

public static void RegisterWsdlNs(XmlNamespaceManager a_xmlNamespaceManager)
{
// Registers the seven WSDL-related prefixes: WSDL 1.1 (wsdl) and 2.0 (wsdl2), plus the SOAP, SOAP
// 1.2, encoding, MIME and HTTP binding namespaces.
a_xmlNamespaceManager.AddNamespace(W3C_WSDL11_NS_PREFIX, W3C_WSDL11_NS_URI);
a_xmlNamespaceManager.AddNamespace(W3C_WSDL20_NS_PREFIX, W3C_WSDL20_NS_URI);
a_xmlNamespaceManager.AddNamespace(W3C_WSDL_SOAP_PREFIX, W3C_WSDL_SOAP_URI);
a_xmlNamespaceManager.AddNamespace(W3C_WSDL_SOAPENC_PREFIX, W3C_WSDL_SOAPENC_URI);
a_xmlNamespaceManager.AddNamespace(W3C_WSDL_MIME_PREFIX, W3C_WSDL_MIME_URI);
a_xmlNamespaceManager.AddNamespace(W3C_WSDL_SOAP12_PREFIX, W3C_WSDL_SOAP12_URI);
a_xmlNamespaceManager.AddNamespace(W3C_WSDL_HTTP_PREFIX, W3C_WSDL_HTTP_URI);
}
}
}
