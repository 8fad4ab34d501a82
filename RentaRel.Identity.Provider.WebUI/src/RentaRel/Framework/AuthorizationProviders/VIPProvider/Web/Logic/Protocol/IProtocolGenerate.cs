using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Tokens;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Protocol;

/// <summary>
/// Builds the response token for a request.
/// </summary>
public interface IProtocolGenerate
{
	ResponseSecurityToken GetResponseToken(IRequestToken a_RequestToken);
}
