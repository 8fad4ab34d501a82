using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces {
  /// <summary>
  /// Fills formula configurations with the values of a form.
  /// </summary>
  public interface IFormulaConfigurationFiller {
    /// <summary>
    /// Stores the form's common values (e.g. the form itself) in the configuration.
    /// </summary>
    void FillFormulaConfigurationWithCommonValues(IMainForm a_form, FormulaConfiguration a_formulaConfiguration);

    /// <summary>
    /// Stores the form's data element in the configuration.
    /// </summary>
    void FillFormulaConfigurationWithDataElement(IMainForm a_form, FormulaConfiguration a_formulaConfiguration);

    /// <summary>
    /// Adds an element other than the form's own, under its data structure's version.
    /// </summary>
    void FillFormulaConfigurationWithCustomDataElement(RentaRel.archITekt.Core.Data.IDataElement a_dataElement, FormulaConfiguration a_formulaConfiguration);
  }
}
