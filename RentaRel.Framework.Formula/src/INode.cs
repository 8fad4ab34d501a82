namespace RentaRel.Framework.Formula {
  /// <summary>
  /// A node of a formula tree.
  /// </summary>
  public interface INode {
    /// <summary>
    /// Calculates the node's value with the given configuration.
    /// </summary>
    NodeValue CalculateValue(FormulaConfiguration a_configuration);
  }
}
