/*
 * Turns a RequestSecurityToken into request text; SAMLPostRequestBuilder rejects a null result.
 */
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Protocol
{
    public interface IProtocolGenerate
    {
        string GetRequest(RequestSecurityToken a_requestSecurityToken);
    }
}
