namespace RentaRel.BusinessPlatform.Forms.FormulaManager
{
  /// <summary>
  /// What formulas read of a live form: a control's value and the tab a tab strip shows, the control named and
  /// counted among the form's controls of that name.
  /// </summary>
  public interface IMainFormHelper
  {
    object GetControlValue<TDestinationType>(object mainForm, string controlName, int controlIndex);

    int GetCurrentTabIndex(object mainForm, string controlName, int controlIndex = -1);
  }
}
