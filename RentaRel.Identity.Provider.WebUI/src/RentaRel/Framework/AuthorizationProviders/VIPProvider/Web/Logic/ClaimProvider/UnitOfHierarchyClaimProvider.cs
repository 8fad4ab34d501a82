/*
 * Produces the CurrentUnit claim for the unit that the base class's GetUnit returns for the
 * profile, application and logon; when GetUnit returns null, the result is an empty list.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider
{
    using System.Collections.Generic;
    using System.Configuration.Provider;
    using Writers.Units;
    using STS;

    public class UnitOfHierarchyClaimProvider : BaseVipClaimProvider, IClaimProvider
    {
        public IEnumerable<AttributeClaim> GetClaims(int a_nAppId, string a_AccountLogOn, int? a_nProfileId)
        {
            var unit = GetUnit(a_nProfileId, a_nAppId, a_AccountLogOn);
            return unit == null ? new List<AttributeClaim>() : new DefaultUnitWriter().GetClaims(unit);
        }
    }
}
