/*
 * Base for token bodies, holding the token type, key size, target address and relay state that
 * derived writers put into a message.
 */
using System;
using System.ServiceModel.Channels;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Tokens;

public abstract class SecurityTokenBase : BodyWriter
{
	public Uri AppliesTo { get; protected set; }
	public string RelayState { get; set; }
	public string TokenType { get; set; }
	public int KeySize { get; set; }

	/// <summary>
	/// Being buffered lets the body be written more than once.
	/// </summary>
	protected SecurityTokenBase(string a_tokenType, int a_keySize, Uri a_appliesTo)
		: base(true) // the body is buffered
	{
		TokenType = a_tokenType;
		KeySize = a_keySize;
		AppliesTo = a_appliesTo;
	}
}
