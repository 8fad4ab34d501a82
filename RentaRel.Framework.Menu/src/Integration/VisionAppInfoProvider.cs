using System.Collections;
using System.Linq;
using System.Security.Claims;

namespace RentaRel.Framework.Menu.Integration
{
    /// <summary>
    /// Domyślny dostawca ról (AppInfoProviderFactory.DEFAULT_APP_INFO_PROVIDER): role bieżącego
    /// użytkownika to wartości jego oświadczeń typu ClaimTypes.Role.
    /// </summary>
    class VisionAppInfoProvider : IAppInfoProvider
    {
        /// <summary>
        /// The user is the current principal, so the context is not read.
        /// </summary>
        public IList GetUserRoles(object a_context)
        {
            return ClaimsPrincipal.Current.FindAll(ClaimTypes.Role).Select(a_claim => a_claim.Value).ToList();
        }
    }
}
