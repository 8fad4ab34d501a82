using RentaRel.Framework.Formula;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Rights.Impl.Formula {
  /// <summary>
  /// A formula node that gives one right.
  /// </summary>
  public class RightFormulaVariable : INode {
    private readonly VersionId m_right;

    /// <summary>
    /// Initializes a new instance of the <see cref="RightFormulaVariable"/> class.
    /// </summary>
    public RightFormulaVariable(VersionId a_right) {
      m_right = a_right;
    }

    /// <inheritdoc />
    public NodeValue CalculateValue(FormulaConfiguration a_configuration) {
      return new NodeValue(m_right);
    }
  }
}
