/*
 * Collects the symbol of every given role into one Roles claim, keeping their order and any
 * duplicates.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Roles
{
    using System.Collections.Generic;
    using System.Linq;
    using VIPClaimProvider.HierarchyServiceReference;
    using VIPClaimProvider.RoleServiceReference;
    using STS;

    public class DefaultRoleWriter : IRoleWriter
    {
        public IEnumerable<AttributeClaim> GetClaims(IEnumerable<RoleDT> a_lstRoles, UnitDT a_unit, IEnumerable<int> a_personHierarchies, IEnumerable<int> a_unitHierarchies)
        {
            var claims = new List<AttributeClaim>();
            var arrRoles = new List<string>();
            foreach (RoleDT objRole in a_lstRoles)
                arrRoles.Add(objRole.Symbol);
            // With no roles, no Roles claim is added and the method returns an empty list.
            if (arrRoles.Count > 0)
            {
                var claim = new AttributeClaim("Roles", arrRoles.AsEnumerable());
                claims.Add(claim);
            }
            return claims;
        }
    }
}
