using System.Security.Claims;
using System.Web;

namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// The user of the current request: the id claim of its identity, else its name; null outside a
    /// request or for an anonymous user.
    /// </summary>
    public class HttpContextCurrentUser : IBusinessOperationUserIdProvider
    {
        public string GetCurrentUserId()
        {
            var identity = HttpContext.Current?.User?.Identity;
            if (identity == null || !identity.IsAuthenticated)
            {
                return null;
            }
            return (identity as ClaimsIdentity)?.FindFirst(ClaimTypes.NameIdentifier)?.Value ?? identity.Name;
        }
    }
}
