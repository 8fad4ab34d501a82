/*
 * Maps an expression type to the strategy that evaluates it, keeping one shared instance of each
 * strategy in a static list.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Strategies;

public static class ClaimsDrivenModifierStrategyManager
{
    private static List<IClaimsDrivenModifierStrategy> strategies = new()
    {
        new ClaimValueStrategy(),
        new ClaimHierarchyRestrictionListStrategy(),
        new ClaimUnitRestrictionListStrategy(),
        new ClaimAppRestrictionStrategy(),
        new ClaimAppListRestrictionStrategy(),
        new ClaimAccountUnitRestrictionStrategy()

    };
    public static IClaimsDrivenModifierStrategy GetStrategy(ExpressionType a_type)
    {
        // Returns the first match or null; NotSet has no entry in the list, so a NotSet expression
        // makes the control skip its target.
        return strategies.Where(s => s.SupportedClaimType == a_type).FirstOrDefault();
    }



}
