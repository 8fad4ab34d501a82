namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces
{
  // The kinds of form controls, as the live controls built from their definitions declare themselves.

  public interface IDateTimeTextBox : ITextBox
  {
  }

  public interface IDecimalTextBox : ITextBox
  {
  }

  public interface IPercentTextBoxDefinition : IDecimalTextBox
  {
  }

  public interface IGuidTextBox : ITextBox
  {
  }

  public interface IMaskedTextBox : ITextBox
  {
  }

  public interface IEditorControl : IDataBoundControl
  {
  }

  public interface IDictionaryControlDefinition : IDataBoundControl
  {
  }

  public interface IComboBoxDefinition : IDictionaryControlDefinition
  {
  }

  public interface IRadioButton : IDictionaryControlDefinition
  {
  }

  /// <summary>
  /// A drop-down of a stored list's rows; the list's rows are those under the control's parent.
  /// </summary>
  public interface IListComboBox : IDataBoundControl, Guts.ModularFilter.Interfaces.IFilterParent
  {
  }

  public interface IRelationControl : IDataBoundControl
  {
  }

  public interface IRelationChangeControl : IDataBoundControl
  {
  }

  public interface IUploadControl : IDataBoundControl
  {
  }

  public interface IMultiUploadControl : IDataBoundControl
  {
  }

  public interface IBinaryControl : IBaseControl
  {
  }

  public interface IImageControl : IBaseControl
  {
  }

  public interface IHtmlControl : IBaseControl
  {
  }

  public interface IButton : IBaseControl
  {
  }

  public interface ILinkDefinition : IBaseControl
  {
  }

  /// <summary>
  /// A stored list shown in a form, previewing its chosen row in another stored form.
  /// </summary>
  public interface ISubListControl : IBaseContainer, ControlDefinitions.IPreviewForm
  {
  }

  public interface IHorizontalListControl : IBaseContainer
  {
  }

  public interface IVerticalListControl : IBaseContainer
  {
  }

  /// <summary>
  /// A control tied to a text box of the form (see <see cref="IWebContainRelatedControl"/>).
  /// </summary>
  public interface IContainRelatedControl
  {
    string RelatedTextBoxControlName { get; }
  }
}
