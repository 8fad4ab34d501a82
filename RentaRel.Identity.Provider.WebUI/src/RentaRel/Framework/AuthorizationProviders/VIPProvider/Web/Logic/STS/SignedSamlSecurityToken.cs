// Stands in for System.IdentityModel's SamlSecurityToken and its signed serialization, which Mono does not implement
// (its constructors throw NotImplementedException and SamlAssertion.WriteXml writes no signature).
using System;
using System.Collections.ObjectModel;
using System.IdentityModel.Tokens;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.ServiceModel.Security;
using System.Xml;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.Validation.Certificate;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

/// <summary>
/// A SAML 1.1 assertion written with an enveloped signature by its signing credentials.
/// </summary>
public class SignedSamlSecurityToken : SecurityToken
{
	public SignedSamlSecurityToken(SamlAssertion a_assertion)
	{
		Assertion = a_assertion;
	}

	public SamlAssertion Assertion { get; }

	public override string Id => Assertion.AssertionId;
	public override DateTime ValidFrom => Assertion.Conditions.NotBefore;
	public override DateTime ValidTo => Assertion.Conditions.NotOnOrAfter;
	public override ReadOnlyCollection<SecurityKey> SecurityKeys => new ReadOnlyCollection<SecurityKey>(new[] { Assertion.SigningCredentials.SigningKey });

	/// <summary>
	/// Writes the assertion signed over its AssertionID (exclusive canonicalization).
	/// </summary>
	public void WriteTo(XmlWriter a_writer)
	{
		var document = new XmlDocument { PreserveWhitespace = true };
		var holder = document.AppendChild(document.CreateElement("RequestedSecurityToken"));
		using (var writer = XmlDictionaryWriter.CreateDictionaryWriter(holder.CreateNavigator().AppendChild()))
			Assertion.WriteXml(writer, new SamlSerializer(), new WSSecurityTokenSerializer());
		SigningCredentials credentials = Assertion.SigningCredentials;
		var signedXml = new SignedXMLForSAML(document)
		{
			SigningKey = ((AsymmetricSecurityKey)credentials.SigningKey).GetAsymmetricAlgorithm(credentials.SignatureAlgorithm, true)
		};
		signedXml.SignedInfo.SignatureMethod = credentials.SignatureAlgorithm;
		signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
		var reference = new Reference("#" + Assertion.AssertionId) { DigestMethod = credentials.DigestAlgorithm };
		reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
		reference.AddTransform(new XmlDsigExcC14NTransform());
		signedXml.AddReference(reference);
		signedXml.ComputeSignature();
		holder.FirstChild.AppendChild(signedXml.GetXml());
		holder.FirstChild.WriteTo(a_writer);
	}
}
