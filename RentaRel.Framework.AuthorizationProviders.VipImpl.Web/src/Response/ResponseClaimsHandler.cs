/*
 * Completes the base response handling by passing the given identity and the validated token's
 * validity window, claims and raw content to the collector. ResponseHandlerBase.Execute sets that
 * collector before SaveUser runs.
 */
using System.Security.Principal;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Response
{
    /// <summary>
    /// Used on ASPX pages, build with WS-FED property
    /// Page reads claims from attributes.
    /// NOT SAFE - please use other user managed claims
    /// </summary>
    public class ResponseClaimsHandler : ResponseHandlerBase
    {
        protected override void SaveUser(IIdentity a_user, SecurityToken a_requestedSecurityToken)
        {
            this.UserCollector.SaveUser(a_user,
                a_requestedSecurityToken.ValidFrom,
                a_requestedSecurityToken.ValidTo,
                a_requestedSecurityToken.Claims,
                a_requestedSecurityToken.TokenContent
                );
        }
    }
}
