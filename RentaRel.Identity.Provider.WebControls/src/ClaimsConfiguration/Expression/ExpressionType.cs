/*
 * Kinds of claim expressions; NotSet is first, so it is the enum's default value.
 */
namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression
{
    public enum ExpressionType
    {
        NotSet,
        ClaimValue,
        ClaimHierarchyRestriction,
        ClaimUnitRestriction,
        ClaimAppRestriction,
        ClaimAppListRestriction,
        ClaimAccountUnitRestriction
    }
}
