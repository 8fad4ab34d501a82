/*
 * Role check that looks for an exact match of the role name in the user's role values.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.RoleService
{
    using System.Collections.Generic;
    using System.Linq;

    /// <inheritdoc/>
    public class SimpleRoleService : IRoleService
    {
        /// <inheritdoc/>
        public bool IsInRole(string role, IEnumerable<string> roleValues)
        {
            // The default string comparer is used, so matching is ordinal and case-sensitive. A
            // null roleValues throws ArgumentNullException.
            return roleValues.Contains(role);
        }
    }
}
