/*
 * Turns a unit into one CurrentUnit claim of five name|value strings: Id, Name, PrimaryId,
 * SecondaryId and UniqueId. The unit must not be null, which UnitOfHierarchyClaimProvider checks
 * before calling.
 */
namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.ClaimProvider.Writers.Units
{
    using System.Collections.Generic;
    using System.Linq;
    using VIPClaimProvider.HierarchyServiceReference;
    using STS;

    public class DefaultUnitWriter : IUnitWriter
    {
        public IEnumerable<AttributeClaim> GetClaims(UnitDT a_unit)
        {
            var claims = new List<AttributeClaim>();
            var lstValues = new List<string>();
            // A null field gives an empty value, so a unit without a secondary id yields
            // SecondaryId|.
            lstValues.Add("Id" + "|" + a_unit.Id);
            lstValues.Add("Name" + "|" + a_unit.Name);
            lstValues.Add("PrimaryId" + "|" + a_unit.PrimaryId);
            lstValues.Add("SecondaryId" + "|" + a_unit.SecondaryId);
            lstValues.Add("UniqueId" + "|" + a_unit.UniqueId);
            var claim = new AttributeClaim("CurrentUnit", lstValues.AsEnumerable());
            claims.Add(claim);
            return claims;
        }
    }
}
