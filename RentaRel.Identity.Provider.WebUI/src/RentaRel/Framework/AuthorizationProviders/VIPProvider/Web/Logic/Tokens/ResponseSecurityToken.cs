/*
 * Holds the issued token and writes it as a WS-Trust RequestSecurityTokenResponse body. The body
 * contains, in order, an optional TokenType, an optional RequestedSecurityToken and an optional
 * AppliesTo in the WS-Policy namespace. Each element is skipped when its value is empty or null.
 * RelayState and KeySize are kept on the object but are not written to the body.
 */
using System;
using System.IdentityModel.Tokens;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Xml;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Tokens;

public class ResponseSecurityToken : SecurityTokenBase
{
	public SecurityToken RequestedSecurityToken { get; set; }

	public ResponseSecurityToken(string a_tokenType, int a_keySize, string a_relayState, Uri a_appliesTo,
		SecurityToken a_requestedSecurityToken)
		: base(a_tokenType, a_keySize, a_appliesTo)
	{
		RelayState = a_relayState;
		// A null token leaves the property unset, so no RequestedSecurityToken element is written.
		if (a_requestedSecurityToken != null)
			RequestedSecurityToken = a_requestedSecurityToken;
	}

	public ResponseSecurityToken(string a_tokenType, Uri a_appliesTo, string a_relayState,
		SecurityToken a_requestedSecurityToken)
		: base(a_tokenType, 0, a_appliesTo)
	{
		RelayState = a_relayState;
		if (a_requestedSecurityToken != null)
			RequestedSecurityToken = a_requestedSecurityToken;
	}

	protected override void OnWriteBodyContents(XmlDictionaryWriter a_writer)
	{
		string ns = "http://schemas.xmlsoap.org/ws/2005/02/trust";
		a_writer.WriteStartElement("RequestSecurityTokenResponse", ns);
		if (!string.IsNullOrEmpty(TokenType))
		{
			a_writer.WriteStartElement("TokenType", ns);
			a_writer.WriteString(TokenType);
			a_writer.WriteEndElement();
		}

		WSSecurityTokenSerializer bodySerializer = new WSSecurityTokenSerializer();

		if (RequestedSecurityToken != null)
		{
			a_writer.WriteStartElement("RequestedSecurityToken", ns);
			// A SignedSamlSecurityToken writes its own XML; any other token goes through the
			// WS-Security serializer.
			if (RequestedSecurityToken is SignedSamlSecurityToken saml)
				saml.WriteTo(a_writer);
			else
				bodySerializer.WriteToken(a_writer, RequestedSecurityToken);
			a_writer.WriteEndElement();
		}


		if (AppliesTo != null)
		{
			string policyNs = "http://schemas.xmlsoap.org/ws/2004/09/policy";
			a_writer.WriteStartElement("AppliesTo", policyNs);
			a_writer.WriteString(AppliesTo.ToString());
			a_writer.WriteEndElement();
		}

		// End RequestSecurityTokenResponse
		a_writer.WriteEndElement();
	}
}
