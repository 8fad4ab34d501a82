/*
 * Finds, for an application, an account and an optional profile, the roles and the organisational
 * unit that the derived claim providers turn into claims. It calls the role, profile, unit,
 * application and person services obtained from ObjectBuilder and maps their results with
 * AutoMapper into the service-reference types. A positive profile id selects profile-based
 * lookups. Otherwise, or when the profile gives no unit, lookups go by account login and
 * application. Both methods are static and keep no state between calls.
 */
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Linq;
using AutoMapper;
using Hierarchy.ServiceLayer;
using Hierarchy.DomainModel;
using HierarchyToApplicationIntegration.ServiceLayer.Interfaces;
using Role.ServiceLayer.Interfaces;
using Role.Services.Contracts.RoleService;
using RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference;
using RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference;
using UnitDT = RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference.UnitDT;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider;

public abstract class BaseVipClaimProvider : ProviderBase
{
	protected static IEnumerable<RoleDT> GetRoles(int? a_nProfileId, int a_nAppId, string a_AccountLogOn)
	{
		IEnumerable<RoleDT> roles = null;
		Mapper MAPPER;
		Role.Services.Contracts.RoleService.GetRolesResponse response;

		// A null id compares as false here, so null, zero and negative ids all take the account
		// branch. For example, 7 calls GetActivedInProfile_WCF(7, ...), and null calls
		// Get4AccountInAppPrimary_WCF(login, appId).
		if (a_nProfileId > 0)
		{
			MAPPER = new Mapper(ObjectBuilder.GetInstance<MapperConfiguration>());
			var roleSvc = ObjectBuilder.GetInstance<IRoleServices>();
			response = new(
				roleSvc.GetActivedInProfile_WCF(a_nProfileId.Value, null, null, null, null)
				);
			// Select is deferred, so the service call runs now but the mapping to RoleDT runs only
			// when the caller enumerates the result, and it runs again on each enumeration.
			roles = response.Roles.Select(x => MAPPER.Map<RoleDT>(x));
		}
		else
		{
			MAPPER = new Mapper(ObjectBuilder.GetInstance<MapperConfiguration>());
			var roleSvc = ObjectBuilder.GetInstance<IRoleServices>();
			response = new(
				roleSvc.Get4AccountInAppPrimary_WCF(a_AccountLogOn, a_nAppId)
				);
			roles = response.Roles.Select(x => MAPPER.Map<RoleDT>(x));
		}

		return roles;
	}

	protected static Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference.UnitDT GetUnit(
		int? a_nProfileId,
		int a_nAppId,
		string a_accountLogOn)
	{
		UnitDT unitdt = null;
		// The profile's unit id is read from the profile, and the unit is then fetched again by
		// that id before mapping.
		if (a_nProfileId.HasValue && a_nProfileId > 0)
		{
			// unit for profile
			var profileUnit = ObjectBuilder.GetInstance<ProfileToHierarchy.ServiceLayer.Interfaces.IProfileServices>()
				.GetProfileById_WCF(a_nProfileId.Value)?.Profile2Unit?.Unit;
			if (profileUnit != null)
				unitdt = new Mapper(ObjectBuilder.GetInstance<MapperConfiguration>()).Map<UnitDT>(
					ObjectBuilder.GetInstance<IUnitServices>().GetUnitById_WCF(profileUnit.Id)
				);
		}

		// Reached when no profile was given, the profile was not found, it has no linked unit, or
		// mapping produced null; the account's workplace in the application's unit hierarchy is
		// then used.
		if (unitdt == null)
		{
			// unit for account (workplace)
			var app = ObjectBuilder.GetInstance<IApplicationServices>().GetById_WCF(a_nAppId);
			var unitHierarchyId = app?.UnitHierarchy?.Id;
			// If the application or its unit hierarchy is not found, no workplace lookup happens
			// and null is returned.
			if (unitHierarchyId.HasValue)
			{
				unitdt = new Mapper(ObjectBuilder.GetInstance<MapperConfiguration>()).Map<UnitDT>(
					ObjectBuilder.GetInstance<IPersonServices>().GetWorkplace_WCF(a_accountLogOn, unitHierarchyId.Value)
				);
			}
		}

		// Null when neither the profile unit nor the workplace lookup produced a unit.
		return unitdt;
	}
}
