/*
 * Saves a validated response by handing the identity, the token's validity dates, its claims and
 * the raw token content to the collector set by ResponseHandlerBase.Execute. It forwards the same
 * fields as ResponseClaimsHandler.
 */
using System.Security.Principal;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Response
{
    public class ResponseSecuredTokenHandler : ResponseHandlerBase
    {
        protected override void SaveUser(IIdentity a_user, SecurityToken a_requestedSecurityToken)
        {
            UserCollector.SaveUser(
                a_user,
                a_requestedSecurityToken.ValidFrom,
                a_requestedSecurityToken.ValidTo,
                a_requestedSecurityToken.Claims,
                a_requestedSecurityToken.TokenContent
                );
        }
    }
}
