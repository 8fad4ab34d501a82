using System.ServiceModel;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Services
{
    /// <summary>
    /// The token parser WCF contract: returns the caller's claims from its issued token.
    /// </summary>
    [ServiceContract]
    public interface ITokenParser
    {
        [OperationContract]
        Structures.GetSystemTokenResponse GetSystemToken(Structures.GetSystemTokenRequest a_request);
    }
}
