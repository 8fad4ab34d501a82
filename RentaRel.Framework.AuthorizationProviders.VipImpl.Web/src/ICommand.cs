/*
 * Contract for an action run against the current HTTP request context.
 */
using System.Web;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web
{
    public interface ICommand
    {
        void Execute(HttpContext a_context);
    }
}
