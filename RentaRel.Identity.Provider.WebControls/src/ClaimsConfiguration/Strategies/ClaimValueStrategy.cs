/*
 * Returns true when the user's first claim whose key matches one of the expression's keys has a
 * value exactly equal to CanEdit, and false otherwise, including when no claim matches.
 */
using System.Linq;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Strategies;

public class ClaimValueStrategy : IClaimsDrivenModifierStrategy
{
    public ExpressionType SupportedClaimType
    {
        get { return ExpressionType.ClaimValue; }
    }

    public object Execute(UserInfo a_info, ClaimsDrivenModifierExpression a_expression)
    {
        var attrClaim = a_info.Claims.Where(a_claim => a_expression.Keys.Contains(a_claim.Key)).FirstOrDefault();
        return attrClaim != null && attrClaim.Values.Where(value => value == "CanEdit").Count() > 0;
    }
}
