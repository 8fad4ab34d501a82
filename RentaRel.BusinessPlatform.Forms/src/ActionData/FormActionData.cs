using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.Validation;

namespace RentaRel.BusinessPlatform.Forms.ActionData
{
  /// <summary>
  /// The data of an action run from a form: the question asked when saving with validation errors, and the
  /// message shown when such errors block the save.
  /// </summary>
  [Serializable]
  public abstract class FormActionData : ButtonActionData
  {
    public DynamicValue<string> ValidationErrorMessage { get; set; }

    public DynamicValue<string> BlockedValidationErrorMessage { get; set; }
  }

  /// <summary>
  /// Several form actions run one after another, after the form's validations of the given kind.
  /// </summary>
  [Serializable]
  public class CompositeActionData : FormActionData, ICompositeActionData
  {
    public List<ButtonActionData> ActionList { get; set; } = new List<ButtonActionData>();

    public RequiedValidationType ValidationType { get; set; }

    public List<Guid> RequiedValidations { get; set; } = new List<Guid>();
  }

  /// <summary>
  /// A script run on the client for a form.
  /// </summary>
  [Serializable]
  public class JavaScriptActionData : FormActionData, IExtendedClientButtonActionData
  {
    public string JavaScript { get; set; }

    public JavaScriptExecutionMode ExecutionMode { get; set; }
  }

  [Serializable]
  public class ValidateFormActionData : FormActionData
  {
  }

  [Serializable]
  public class RefreshActionData : FormActionData
  {
  }

  [Serializable]
  public class ChangeModeActionData : FormActionData
  {
  }

  [Serializable]
  public class NavigateBackActionData : FormActionData
  {
  }
}
