using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// A formula context over a given configuration.
  /// </summary>
  public class FormulaValueContext : IFormulaValueContext {
    /// <summary>
    /// Initializes a new instance of the <see cref="FormulaValueContext"/> class.
    /// </summary>
    public FormulaValueContext(FormulaConfiguration a_configuration) {
      Configuration = a_configuration;
    }

    /// <inheritdoc />
    public FormulaConfiguration Configuration { get; }
  }
}
