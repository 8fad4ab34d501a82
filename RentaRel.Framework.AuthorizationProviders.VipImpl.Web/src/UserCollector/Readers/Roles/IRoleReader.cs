using System.Collections.Generic;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Roles
{
    /// <summary>
    /// Uzyskiwanie informacji dodatkowych z danych wyciagnietych z tokena
    /// </summary>
    public interface IRoleReader
    {
        /// <summary>
        /// Decides membership from the role values given in the call, so it keeps no state between
        /// calls.
        /// </summary>
        bool IsInRole(string a_role, IEnumerable<string> a_roleValues);
    }
}
