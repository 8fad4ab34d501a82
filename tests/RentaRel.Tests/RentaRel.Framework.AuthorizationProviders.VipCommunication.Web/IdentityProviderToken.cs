/*
 * Writes the response as text, loads it with whitespace preserved, and signs the assertion. The
 * signature reference points at the assertion's AssertionID and uses the enveloped and exclusive
 * canonicalization transforms; the signature is then appended inside the assertion. The issue
 * instant and the validity bounds are written in UTC with milliseconds.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.Validation.Certificate;

namespace RentaRel.Tests.VipCommunication
{
  /// <summary>
  /// The test's stand-in for the identity provider's answer: a WS-Trust RequestSecurityTokenResponse
  /// holding one SAML 1.1 assertion with the claims, its inner elements indented, signed by an
  /// enveloped signature over the assertion.
  /// </summary>
  public static class IdentityProviderToken
  {
    public static string Create(RSA a_key, DateTime a_validFrom, DateTime a_validTo, params string[][] a_claims)
    {
      // The underscore keeps the id from starting with a digit, which an XML ID may not do but a
      // Guid string may.
      string id = "_" + Guid.NewGuid();
      var xml = new StringBuilder();
      xml.Append("<RequestSecurityTokenResponse xmlns=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
      xml.Append("<RequestedSecurityToken>");
      xml.AppendFormat("<saml:Assertion MajorVersion=\"1\" MinorVersion=\"1\" AssertionID=\"{0}\" Issuer=\"VIP\" IssueInstant=\"{1}\" " +
                       "xmlns:saml=\"urn:oasis:names:tc:SAML:1.0:assertion\">\n", id, Time(DateTime.UtcNow));
      xml.AppendFormat("  <saml:Conditions NotBefore=\"{0}\" NotOnOrAfter=\"{1}\" />\n", Time(a_validFrom), Time(a_validTo));
      xml.Append("  <saml:AttributeStatement>\n");
      // Each claim is its name followed by its values.
      foreach(string[] claim in a_claims)
      {
        // Worked example: {"Role", "A", "B"} gives one Attribute with two AttributeValue elements.
        // A claim with only a name gives an Attribute with no values. Names are written unescaped.
        xml.AppendFormat("    <saml:Attribute AttributeName=\"{0}\" AttributeNamespace=\"http://rentarel/claims\">\n", claim[0]);
        for(int i = 1; i < claim.Length; i++)
        {
          // Values are XML-escaped, so characters such as & or < stay text.
          xml.AppendFormat("      <saml:AttributeValue>{0}</saml:AttributeValue>\n", SecurityElement.Escape(claim[i]));
        }
        xml.Append("    </saml:Attribute>\n");
      }
      xml.Append("  </saml:AttributeStatement>\n");
      xml.Append("</saml:Assertion></RequestedSecurityToken></RequestSecurityTokenResponse>");

      // Whitespace is preserved so the indentation is part of the signed content. A verifier has
      // to load the document the same way or the digest will not match.
      var document = new XmlDocument { PreserveWhitespace = true };
      document.LoadXml(xml.ToString());
      var signedXml = new SignedXMLForSAML(document) { SigningKey = a_key };
      // "#" plus the AssertionID makes the reference cover only the assertion, not the envelope
      // around it.
      var reference = new Reference("#" + id);
      // The enveloped transform leaves the signature out of the digest. This is needed because the
      // signature is later placed inside the very element it signs.
      reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
      reference.AddTransform(new XmlDsigExcC14NTransform());
      signedXml.AddReference(reference);
      signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
      signedXml.ComputeSignature();
      // Appended only after ComputeSignature; adding it earlier would change the signed content.
      document.GetElementsByTagName("Assertion", "urn:oasis:names:tc:SAML:1.0:assertion")[0].AppendChild(signedXml.GetXml());
      return document.OuterXml;
    }

    /// <summary>
    /// ToUniversalTime treats Local and Unspecified times as local and shifts them, while Utc times
    /// stay as they are.
    /// </summary>
    private static string Time(DateTime a_time) => a_time.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
  }
}
