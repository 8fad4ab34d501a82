/*
 * Builds a SAML POST response for one application. The generator creates a response token from the
 * application URL and relay state, and the token body is written as XML into a string. Send posts
 * that string as SAMLResponse to the application URL through PostBindingBuilder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Protocol;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Tokens;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Binding.Post;

/// <summary>
/// Posts the signed response token back to the application as SAMLResponse, with RelayState.
/// </summary>
public class SAMLPostResponseBuilder : IBindingBuilder
{
	private readonly Uri m_appUrl;
	private readonly string m_relayState;
	private readonly IProtocolGenerate m_generator;

	public SAMLPostResponseBuilder(Uri a_appUrl, string a_relayState, IProtocolGenerate a_generator)
	{
		m_appUrl = a_appUrl;
		m_relayState = a_relayState;
		m_generator = a_generator;
	}

	public string GetResponse()
	{
		ResponseSecurityToken token = m_generator.GetResponseToken(new RequestSimpleToken(m_appUrl, m_relayState));
		var sb = new StringBuilder();
		// The writer is disposed before sb is read, which flushes all buffered output into sb.
		// OmitXmlDeclaration leaves only the token body elements in the string.
		using (var writer = XmlDictionaryWriter.CreateDictionaryWriter(XmlWriter.Create(new StringWriter(sb), new XmlWriterSettings { OmitXmlDeclaration = true })))
		{
			token.WriteBodyContents(writer);
		}
		return sb.ToString();
	}

	public void Send(HttpContext a_context)
	{
		// GetResponse runs here, so every Send asks the generator for a new token.
		var data = new Dictionary<string, string> { { "SAMLResponse", GetResponse() } };
		// A null or empty relay state is left out of the posted form rather than sent empty.
		if (!string.IsNullOrEmpty(m_relayState))
			data.Add("RelayState", m_relayState);
		PostBindingBuilder.Send(m_appUrl.ToString(), data, a_context);
	}
}
