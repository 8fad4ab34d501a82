/*
 * Holds the claim keys to look up and the strategy type to apply; marked serializable since the
 * control stores instances in view state.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;

[Serializable]
public class ClaimsDrivenModifierExpression
{
    #region Properties
    
    public ExpressionType ClaimType { get; set; }
    
    public ICollection<string> Keys { get; set; }
    
    #endregion

    #region Constructor

    /// <summary>
    /// Splits on commas without trimming, so "a, b" yields keys "a" and " b".
    /// </summary>
    public ClaimsDrivenModifierExpression(string a_claimTypes, ExpressionType a_type)
        : this(a_claimTypes.Split(','), a_type) { }
    
    public ClaimsDrivenModifierExpression(ICollection<string> a_claimTypes, ExpressionType a_type)
    {
        ClaimType = a_type;
        Keys = a_claimTypes;
    }

    #endregion

}
