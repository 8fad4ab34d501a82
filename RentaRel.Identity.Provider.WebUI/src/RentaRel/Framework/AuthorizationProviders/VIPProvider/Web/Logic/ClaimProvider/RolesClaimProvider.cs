/*
 * Fetches roles through the shared profile-or-account lookup and turns them into claims with
 * DefaultRoleWriter, passing null for the unit and both node-id lists because only roles are used.
 */
using System.Collections.Generic;
using RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Roles;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider;

public class RolesClaimProvider : BaseVipClaimProvider, IClaimProvider
{
	public IEnumerable<AttributeClaim> GetClaims(int a_nAppId, string a_AccountLogOn, int? a_nProfileId)
	{
		IEnumerable<RoleDT> roles = GetRoles(a_nProfileId, a_nAppId, a_AccountLogOn);
		return ((IRoleWriter)new DefaultRoleWriter()).GetClaims(roles, null, null, null);
	}
}
