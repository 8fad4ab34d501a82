using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Common.Validation;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Common.Formula.Validation {
  /// <summary>
  /// A formula, when there is one, must be complete: no node may lack an argument.
  /// </summary>
  public sealed class FormulaNodeValidatorAttribute : ValidatorAttribute {
    /// <inheritdoc />
    public override string Validate(object a_value, string a_name) {
      return IsComplete(a_value as INode) ? null : string.Format("{0}: the formula is incomplete.", a_name);
    }

    private static bool IsComplete(INode a_node) {
      if (a_node == null) {
        return true;
      }
      var children = a_node.GetType().GetProperty("Children")?.GetValue(a_node) as IEnumerable<INode>;
      return children == null || children.All(c => c != null && IsComplete(c));
    }
  }
}
