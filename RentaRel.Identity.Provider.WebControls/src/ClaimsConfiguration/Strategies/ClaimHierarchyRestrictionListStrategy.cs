/*
 * Collects the hierarchy IDs carried in the user's first claim whose key is among the expression's
 * keys and returns them as an ArrayList of ints; the list is empty when no such claim or marked
 * value exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens;



namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Strategies;

public class ClaimHierarchyRestrictionListStrategy : IClaimsDrivenModifierStrategy
{
    public ExpressionType SupportedClaimType
    {
        get
        {
            return ExpressionType.ClaimHierarchyRestriction;
        }
    }

    public object Execute(UserInfo a_info, ClaimsDrivenModifierExpression a_expression)
    {
        var result = new ArrayList();
        var attrClaim = a_info.Claims.Where(a_claim => a_expression.Keys.Contains(a_claim.Key)).FirstOrDefault();

        if (attrClaim != null)
        {
            // Takes the first value containing the marker anywhere; for example "HierarchyId|3|5"
            // splits into HierarchyId, 3 and 5, the marker is removed, and 3 and 5 are added.
            // int.Parse throws on any segment that is not a number.
            string value = attrClaim.Values.Where(x => x.Contains("HierarchyId")).FirstOrDefault();
            if(!string.IsNullOrEmpty(value))
            {
                var list = value.Split('|').ToList();
                list.Remove("HierarchyId");
                list.ForEach(s => result.Add(int.Parse(s)));
            }
        }

        return result;

   }

}
