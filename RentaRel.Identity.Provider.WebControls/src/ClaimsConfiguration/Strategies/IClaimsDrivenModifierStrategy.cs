using Account.ServiceLayer;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Strategies
{
    /// <summary>
    /// Objects implementing this interface serve as claims based user info modifiers
    /// </summary>
    public interface IClaimsDrivenModifierStrategy
    {
        /// <summary>
        /// Gets the claim expression type that is supported by this strategy
        /// </summary>
        ExpressionType SupportedClaimType { get; }
        /// <summary>
        /// Executes user info modification
        /// </summary>
        object Execute(UserInfo a_info, ClaimsDrivenModifierExpression a_expression);
    }
}
