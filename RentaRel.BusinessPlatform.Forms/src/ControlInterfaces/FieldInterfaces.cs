namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces
{
  /// <summary>
  /// How a yes/no field is shown: a check box, or a drop-down that may also leave the choice empty.
  /// </summary>
  public enum BoolControlKind
  {
    CheckBox,
    DropDownList,
    BOOLEAN = CheckBox,
    TRISTATE = DropDownList
  }

  public interface ITextBox : IDataBoundControl
  {
  }

  public interface IStringTextBox : ITextBox
  {
  }

  public interface IIntTextBox : ITextBox
  {
  }

  public interface IDateTextBox : ITextBox
  {
  }

  public interface ICheckBox : IDataBoundControl
  {
  }

  public interface ILabelDefinition : IBaseControl
  {
  }

  /// <summary>
  /// A control that may take a place in the form's tab order.
  /// </summary>
  public interface ITabIndex
  {
    int TabOrder { get; }
  }

  public interface ITabControl : IBaseContainer
  {
  }

  public interface ISubFormControl : IBaseContainer
  {
  }

  /// <summary>
  /// The control showing the errors of other controls.
  /// </summary>
  public interface IValidationControl
  {
  }


  /// <summary>
  /// A control showing the value of a formula.
  /// </summary>
  public interface IFormulaControl
  {
  }

  /// <summary>
  /// A control tied to a text box of the form, named by the text box's control name.
  /// </summary>
  public interface IWebContainRelatedControl
  {
    string RelatedTextBoxControlName { get; }

    /// <summary>
    /// The text box's posted value as the related control turns it before it is saved.
    /// </summary>
    object RelatedControlActionOnSave<T>(object a_value);

    /// <summary>
    /// The field's value as the related control turns it before the text box shows it.
    /// </summary>
    object RelatedControlActionOnLoad<T>(object a_value);
  }
}
