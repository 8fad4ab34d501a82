using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.ServiceModel.Security;
using System.ServiceModel.Security.Tokens;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

public static class SamlTokenCreator
{
	/// <summary>
	/// Builds a holder-of-key SAML assertion whose subject key is the proof key encrypted with
	/// RSA-OAEP for the holder of the proof-key encryption certificate.
	/// </summary>
	public static SamlSecurityToken CreateSamlToken(string a_stsName,
		BinarySecretSecurityToken a_proofToken,
		SecurityToken a_issuerToken,
		SecurityToken a_proofKeyEncryptionToken,
		SamlConditions a_samlConditions,
		IEnumerable<SamlAttribute> a_samlAttributes)
	{
		//3.1 Need to create SecurityKeyIdentifiers so that a SamlAssertion can reference the signing certs
		SecurityKeyIdentifierClause issuerClause =
			a_issuerToken.CreateKeyIdentifierClause<X509ThumbprintKeyIdentifierClause>();
		// The issuer is referenced by certificate thumbprint so relying parties can find the
		// signing certificate.
		SecurityKeyIdentifier skiIssuer = new SecurityKeyIdentifier(issuerClause);

		//3.2 Need to create a SecuritykeyIdentifier for the subject (which means encrypting the subject key with the proof key encryption cert)
		byte[] encryptedKeyBytes = a_proofKeyEncryptionToken.SecurityKeys[0].EncryptKey(
			EncryptedXml.XmlEncRSAOAEPUrl,
			a_proofToken.GetKeyBytes());
		SecurityKeyIdentifierClause subjectClause =
			a_proofKeyEncryptionToken.CreateKeyIdentifierClause<X509ThumbprintKeyIdentifierClause>();
		EncryptedKeyIdentifierClause encryptedKeyClause =
			new EncryptedKeyIdentifierClause(encryptedKeyBytes,
				EncryptedXml.XmlEncRSAOAEPUrl,
				new SecurityKeyIdentifier(subjectClause));
		// The subject confirmation carries the encrypted proof key, wrapped with a thumbprint
		// reference to the certificate that can decrypt it.
		SecurityKeyIdentifier skiSubject = new SecurityKeyIdentifier(encryptedKeyClause);

		var confirmationMethods = new List<string>(1);
		confirmationMethods.Add(SamlConstants.HolderOfKey);
		SamlAttributeStatement attrs =
			new SamlAttributeStatement(
				new SamlSubject(null, null, null, confirmationMethods, null, skiSubject),
				a_samlAttributes);

		List<SamlStatement> statements = new List<SamlStatement>();
		statements.Add(attrs);

		//4. Create the SigningCriptionials - need to sign the SAML token
		SigningCredentials sc = new SigningCredentials(a_issuerToken.SecurityKeys[0],
			SignedXml.XmlDsigRSASHA1Url,
			SignedXml.XmlDsigSHA1Url,
			skiIssuer);

		//5. Create the SamlToken
		SamlSecurityToken t = new SamlSecurityToken(new SamlAssertion(
			"_" + Guid.NewGuid(),
			a_stsName,
			DateTime.UtcNow,
			a_samlConditions,
			new SamlAdvice(),
			statements) { SigningCredentials = sc });
		return t;
	}

	/// <summary>
	/// Signs with the given certificate; the subject, named by the signed-on user, names
	/// holder-of-key but carries no key identifier, unlike the other overload.
	/// </summary>
	public static SecurityToken CreateSamlToken(string a_stsName,
		string a_subjectName,
		X509Certificate2 a_certificate,
		SamlConditions a_samlConditions,
		IEnumerable<SamlAttribute> a_samlAttributes)
	{
		//3.1 Need to create keys so that a SamlAssertion can reference the signing certs
		X509AsymmetricSecurityKey assertionKey = new X509AsymmetricSecurityKey(a_certificate);

		//4. Create SamlSubject element that indicates holder of key subject confirmation method
		//The holder of key confirmation method means that an STS has achieved sender authentication
		//since holding the key means the sender knows a secret
		var confirmationMethods = new List<string>(1);
		// Only one confirmation method is listed, which is why the list has capacity 1.
		confirmationMethods.Add(SamlConstants.HolderOfKey);
		SamlAttributeStatement attrs =
			new SamlAttributeStatement(
				new SamlSubject(null, null, a_subjectName, confirmationMethods, null, null),
				a_samlAttributes);

		//5. Create an attribute statement
		List<SamlStatement> statements = new List<SamlStatement>();
		statements.Add(attrs);

		//6. Create assertion with attribute statement
		SamlAssertion samlAssertion = new SamlAssertion("_" + Guid.NewGuid(),
			a_stsName,
			DateTime.UtcNow,
			a_samlConditions,
			new SamlAdvice(),
			statements);

		//7. Set the SigningCredentials
		samlAssertion.SigningCredentials = new SigningCredentials(
			assertionKey,
			SignedXml.XmlDsigRSASHA1Url,
			SignedXml.XmlDsigSHA1Url,
			new SecurityKeyIdentifier(
				new X509ThumbprintKeyIdentifierClause(a_certificate)));

		//8. Create the signed SAML token with assertion
		return new SignedSamlSecurityToken(samlAssertion);
	}
}
