/*
 * Returns, for list restriction expressions, the IDs of the applications the user is limited to;
 * the array is empty for a user without the local application editor role.
 */
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Strategies;

public class ClaimAppListRestrictionStrategy : IClaimsDrivenModifierStrategy
{
    public ExpressionType SupportedClaimType
    {
        get
        {
            return ExpressionType.ClaimAppListRestriction;
        }
    }

    public object Execute(UserInfo a_info, ClaimsDrivenModifierExpression a_expression)
    {
        return a_info.GetConstraintsApplications();
    }

}
