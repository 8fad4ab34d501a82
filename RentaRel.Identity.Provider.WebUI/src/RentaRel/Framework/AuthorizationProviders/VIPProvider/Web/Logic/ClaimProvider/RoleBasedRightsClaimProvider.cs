/*
 * Collects four inputs and passes them to RoleBasedRightsWriter. These are the roles, the profile
 * or workplace unit, the ids of hierarchy nodes containing that unit, and the ids of hierarchy
 * nodes containing the person with this login. Each lookup that finds nothing leaves its input
 * null rather than empty.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Roles;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;
using RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference;
using RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider;

public class RoleBasedRightsClaimProvider : BaseVipClaimProvider, IClaimProvider
{
	public IEnumerable<AttributeClaim> GetClaims(int a_nAppId, string a_accountLogOn, int? a_nProfileId)
	{
		var roles = GetRoles(a_nProfileId, a_nAppId, a_accountLogOn);

		UnitDT profileUnit = GetUnit(a_nProfileId, a_nAppId, a_accountLogOn);
		// Stays null when GetUnit found no unit, so the writer receives null, not an empty
		// sequence.
		IEnumerable<int> userNodeIDs = null;
		if (profileUnit is not null)
		{
			IEnumerable<Hierarchy.ServiceLayer.HierarchyDT> profileUnitHierarchies = ObjectBuilder.GetInstance<Hierarchy.ServiceLayer.IHierarchyServices<Hierarchy.DomainModel.Unit>>()
				.GetHierarchiesWithObject(profileUnit.Id);
			userNodeIDs = profileUnitHierarchies.Select(oh => oh.Id);
		}

		IEnumerable<int> personHierarchyNodeIDs = null;
		// The person is looked up by login even when a profile id was given.
		Hierarchy.ServiceLayer.PersonDT person = ObjectBuilder.GetInstance<Hierarchy.ServiceLayer.IPersonServices>().GetPerson(a_accountLogOn);
		if (person is not null)
		{
			IEnumerable<Hierarchy.ServiceLayer.HierarchyDT> personHierarchy = ObjectBuilder.GetInstance<Hierarchy.ServiceLayer.IHierarchyServices<Hierarchy.DomainModel.Person>>()
				.GetHierarchiesWithObject(person.Id);
			personHierarchyNodeIDs = personHierarchy.Select(ph => ph.Id);
		}

		return ((IRoleWriter)new RoleBasedRightsWriter()).GetClaims(roles, profileUnit, personHierarchyNodeIDs, userNodeIDs);
	}
}
