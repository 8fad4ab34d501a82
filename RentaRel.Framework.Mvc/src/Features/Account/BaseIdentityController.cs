/*
 * Abstract MVC controller base that looks up the request's OWIN context and current identity
 * principal on first access and caches each for the life of the controller instance.
 */
using Microsoft.Owin;
using System.Web;
using System.Web.Mvc;
using RentaRel.Framework.Authorization.Providers.Base;
using RentaRel.Framework.Mvc.Filters.Attributes;

namespace RentaRel.Framework.Mvc.Features.Account
{

    public abstract class BaseIdentityController : Controller
    {
        private IOwinContext m_owinContext;
        private BaseIdentityPrincipal m_identityPrincipal;

        public IOwinContext OwinContext => m_owinContext ?? (m_owinContext = HttpContext.GetOwinContext());

        public BaseIdentityPrincipal User => m_identityPrincipal ?? (m_identityPrincipal = BaseIdentityPrincipal.Current);
    }
}
