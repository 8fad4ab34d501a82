using System.Collections.Generic;
using RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.HierarchyServiceReference;
using RentaRel.Framework.AuthorizationProviders.VIPClaimProvider.RoleServiceReference;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.STS;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Account
{
    /// <summary>Writes an account as "Key|Value" claims.</summary>
    public interface IAccountWriter<T>
    {
        IEnumerable<AttributeClaim> GetClaims(T a_account);
    }
}

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Profile
{
    /// <summary>Writes the current profile as claims.</summary>
    public interface IProfileWriter
    {
        IEnumerable<AttributeClaim> GetClaims(int? a_nProfileId);
    }
}

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Roles
{
    /// <summary>Writes roles, with the unit and hierarchies they apply to, as claims.</summary>
    public interface IRoleWriter
    {
        IEnumerable<AttributeClaim> GetClaims(IEnumerable<RoleDT> a_lstRoles, UnitDT a_unit, IEnumerable<int> a_personHierarchies, IEnumerable<int> a_unitHierarchies);
    }
}

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Units
{
    /// <summary>Writes a unit as claims.</summary>
    public interface IUnitWriter
    {
        IEnumerable<AttributeClaim> GetClaims(UnitDT a_unit);
    }
}
