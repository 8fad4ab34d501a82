/*
 * Yields a flag that is true unless the user is limited to exactly one application.
 */
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Strategies;

public class ClaimAppRestrictionStrategy : IClaimsDrivenModifierStrategy
{
    public ExpressionType SupportedClaimType
    {
        get
        {
            return ExpressionType.ClaimAppRestriction;
        }
    }

    public object Execute(UserInfo a_info, ClaimsDrivenModifierExpression a_expression)
    {
        // A user without the local editor role gets an empty array, so a length of 0 makes this
        // true; one constrained application makes it false.
        return a_info.GetConstraintsApplications().Length != 1;
    }

}
