using System;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Tokens;

/// <summary>
/// A relying application's request: who asked and where to return.
/// </summary>
public interface IRequestToken
{
	Uri IssuedBy { get; }

	string RelayState { get; }
}

/// <summary>
/// Checks a request posted to a handler.
/// </summary>
public interface ITokenValidator
{
	bool ValidateRequest(string a_request);
}
