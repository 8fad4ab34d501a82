using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// A context that carries the configuration formulas are calculated with.
  /// </summary>
  public interface IFormulaValueContext : IDynamicValueContext {
    /// <summary>
    /// Gets the formula configuration.
    /// </summary>
    FormulaConfiguration Configuration { get; }
  }
}
