/*
 * Turns recognised role symbols into one claim per role, named after the symbol. Its values
 * describe the editing right and, for hierarchy roles, the hierarchies and root unit in scope.
 * Symbols are trimmed before matching, and unrecognised symbols add nothing. A local variant is
 * dropped when the same list also holds its global counterpart, so only the broader right is
 * reported. Repeated roles produce repeated claims.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Roles
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VIPClaimProvider.HierarchyServiceReference;
    using VIPClaimProvider.RoleServiceReference;
    using STS;

    public class RoleBasedRightsWriter : IRoleWriter
    {
        public IEnumerable<AttributeClaim> GetClaims(IEnumerable<RoleDT> a_lstRoles, UnitDT a_unit, IEnumerable<int> a_personHierarchies, IEnumerable<int> a_unitHierarchies)
        {
            var claims = new List<AttributeClaim>();
            foreach (RoleDT objRole in a_lstRoles)
            {
                // Only the switch trims the symbol; the later Contains checks compare symbols as
                // they are stored.
                switch (objRole.Symbol.Trim())
                {
                    case ("VIP_HUNT_EDT"):
                        {
                            var arrRoles = new List<string>();
                            arrRoles.Add("CanEdit");
                            claims.Add(new AttributeClaim("VIP_HUNT_EDT", arrRoles));
                            break;
                        }
                    case ("VIP_HUNT_LCL_EDT"):
                        {
                            // When the list also holds the global VIP_HUNT_EDT role, its claim
                            // already covers this right, so the local claim is skipped.
                            if (a_lstRoles.Contains(new RoleDT() { Symbol = "VIP_HUNT_EDT" }, new RoleComparer()))
                                break;
                            var arrRoles = new List<string>();
                            arrRoles.Add("CanEdit");
                            // Hierarchy ids are appended after the prefix: ids 3 and 8 give
                            // HierarchyId|3|8, an empty list gives HierarchyId alone, and null
                            // adds no entry.
                            if (a_unitHierarchies != null)
                            {
                                var sbUnitHierachies = new System.Text.StringBuilder();
                                a_unitHierarchies.ToList().ForEach(a_x => sbUnitHierachies.Append("|" + a_x.ToString()));
                                arrRoles.Add("HierarchyId" + sbUnitHierachies);
                            }
                            // The root entry is RootId|12 for unit 12, or RootId| with no unit;
                            // with the ids above, the claim values are CanEdit, HierarchyId|3|8
                            // and RootId|12.
                            arrRoles.Add(string.Format("RootId|{0}", Equals(a_unit, null) ? string.Empty : a_unit.Id.ToString()));
                            claims.Add(new AttributeClaim("VIP_HUNT_LCL_EDT", arrRoles));
                            break;
                        }
                    case ("VIP_HPER_EDT"):
                        {
                            var arrRoles = new List<string>();
                            arrRoles.Add("CanEdit");
                            // Has the same shape as the local unit case, but is built from the
                            // person hierarchies.
                            if (a_personHierarchies != null)
                            {
                                var sbUnitHierachies = new System.Text.StringBuilder();
                                a_personHierarchies.ToList().ForEach(a_x => sbUnitHierachies.Append("|" + a_x.ToString()));
                                arrRoles.Add("HierarchyId" + sbUnitHierachies.ToString() );
                            }
                            arrRoles.Add(string.Format("RootId|{0}", Equals(a_unit, null) ? string.Empty : a_unit.Id.ToString()));
                            claims.Add(new AttributeClaim("VIP_HPER_EDT", arrRoles));
                            break;
                        }
                    case ("VIP_HPER_LCL_EDT"):
                        {
                            if (a_lstRoles.Contains(new RoleDT() { Symbol = "VIP_HPER_EDT" }, new RoleComparer()))
                                break;
                            var arrRoles = new List<string>();
                            // The only value is the bare unit id, or an empty string when no unit
                            // is given; there is no CanEdit entry and no RootId prefix.
                            arrRoles.Add(Equals(a_unit, null) ? string.Empty : a_unit.Id.ToString());
                            claims.Add(new AttributeClaim("VIP_HPER_LCL_EDT", arrRoles));
                            break;
                        }
                    case ("VIP_ATTR_EDT"):
                        {
                            var arrRoles = new List<string>();
                            arrRoles.Add("CanEdit");
                            claims.Add(new AttributeClaim("VIP_ATTR_EDT", arrRoles));
                            break;
                        }
                    case ("VIP_USER_EDT"):
                        {
                            var arrRoles = new List<string>();
                            arrRoles.Add("CanEdit");
                            claims.Add(new AttributeClaim("VIP_USER_EDT", arrRoles));
                            break;
                        }
                }
            }
            return claims;
        }

        /// <summary>
        /// Treats two roles as equal when their symbols match exactly, which is what the Contains
        /// checks rely on.
        /// </summary>
        private class RoleComparer : IEqualityComparer<RoleDT>
        {
            public bool Equals(RoleDT a_x, RoleDT a_y) => a_x.Symbol == a_y.Symbol;

            public int GetHashCode(RoleDT a_obj) => a_obj.GetHashCode();
        }
    }
}
