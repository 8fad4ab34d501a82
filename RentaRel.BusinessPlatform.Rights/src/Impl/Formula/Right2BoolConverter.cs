using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.Framework.Formula;
using RentaRel.Framework.Formula.Impl.ReturnType;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Rights.Impl.Formula {
  /// <summary>
  /// A formula node that tells whether the current user has the right its child gives; no right
  /// (null or empty) means no restriction.
  /// </summary>
  public class Right2BoolConverter : FormulaNode<BoolReturnType> {
    /// <inheritdoc />
    public override NodeValue CalculateValue(FormulaConfiguration a_configuration) {
      var right = Children[0].CalculateValue(a_configuration).Value as VersionId;
      return new NodeValue(VersionId.IsNullOrEmpty(right) || ObjectBuilder.GetInstance<IRightsClient>().CheckRights(right.Id));
    }
  }
}
