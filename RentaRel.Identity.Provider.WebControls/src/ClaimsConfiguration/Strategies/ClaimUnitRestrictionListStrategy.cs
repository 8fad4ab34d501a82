/*
 * Reads a single unit ID from the user's first claim whose key is among the expression's keys; the
 * result is 0 when the claim, the marked value or a parsable number is missing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Strategies;

internal class ClaimUnitRestrictionListStrategy : IClaimsDrivenModifierStrategy
{
    public ExpressionType SupportedClaimType
    {
        get
        {
            return ExpressionType.ClaimUnitRestriction;
        }
    }

    public object Execute(UserInfo a_info, ClaimsDrivenModifierExpression a_expression)
    {
        int UnitId = 0;
        var attrClaim = a_info.Claims.Where(a_claim => a_expression.Keys.Contains(a_claim.Key)).FirstOrDefault();
        
        if(attrClaim != null)
        {
            // For example "RootId|42|7" splits into RootId, 42 and 7; removing the marker leaves
            // 42 first, so 42 is returned and 7 is ignored. TryParse sets 0 for a non-numeric
            // segment.
            string value = attrClaim.Values.Where(x => x.Contains("RootId")).FirstOrDefault();
            if(!string.IsNullOrEmpty(value))
            {
                var list = value.Split('|').ToList();
                list.Remove("RootId");
                if(list.Count > 0)
                    int.TryParse(list[0], out UnitId);
            }
        }
      
        return UnitId;
    }

}
