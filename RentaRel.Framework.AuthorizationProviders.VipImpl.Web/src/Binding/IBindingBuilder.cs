/*
 * Implemented by SAMLPostRequestBuilder, whose Send posts a SAML request through the given
 * context.
 */
using System.Web;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Binding
{
    public interface IBindingBuilder
    {
        void Send(HttpContext a_context);
    }
}
