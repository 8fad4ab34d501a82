/*
 * Returns the user's account ID when the user holds the local editor role but not the editor role;
 * in every other case it returns null, which makes the control leave the target property
 * unchanged.
 */
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Strategies;

public class ClaimAccountUnitRestrictionStrategy : IClaimsDrivenModifierStrategy
{
    private const string VIP_HUNT_LCL_EDT = "VIP_HUNT_LCL_EDT";  //Vip Hunt Local Editor
    private const string VIP_HUNT_EDT = "VIP_HUNT_EDT";  //Vip Hunt Editor


    public ExpressionType SupportedClaimType
    {
        get { return ExpressionType.ClaimAccountUnitRestriction; }
    }

    public object Execute(UserInfo a_info, ClaimsDrivenModifierExpression a_expression)
    {
        if(a_info.IsInRole(VIP_HUNT_LCL_EDT) && !a_info.IsInRole(VIP_HUNT_EDT))
            return a_info.AccountInfo.Id;

        return null;
    }
}
