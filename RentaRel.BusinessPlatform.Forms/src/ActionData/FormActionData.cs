using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.VersionServer;
using MappingsMechanismBLL.Mappings;

namespace RentaRel.BusinessPlatform.Forms.ActionData
{
  /// <summary>
  /// The data of an action run from a form: the question asked when saving with validation errors, and the
  /// message shown when such errors block the save; whether the form is validated, mapped and saved before the
  /// action runs, and what of it is refreshed after.
  /// </summary>
  [Serializable]
  public abstract class FormActionData : ButtonActionData, IRightsConfigurable
  {
    public DynamicValue<string> ValidationErrorMessage { get; set; }

    /// <summary>
    /// The message shown once the form is saved (none: the default text).
    /// </summary>
    public DynamicValue<string> SaveSucceededMessage { get; set; }

    public DynamicValue<string> BlockedValidationErrorMessage { get; set; }

    public DynamicValue<VersionId> Right { get; set; }

    public bool Save { get; set; }

    public RefreshDataSourceType RefreshData { get; set; }

    public RequiedValidationType ValidationType { get; set; }

    public List<Guid> RequiedValidations { get; set; } = new List<Guid>();

    public MappingsExecutionMode MappingsMode { get; set; }

    /// <summary>
    /// The mappings of a form on the old data structures.
    /// </summary>
    public MappingsCollectionList Mappings { get; set; }

    /// <summary>
    /// The mapping of a form on the new data structures, run on the record in place.
    /// </summary>
    public VtsSchemaMapInPlace MapInPlace { get; set; }
  }

  /// <summary>
  /// When the mappings of a form action run: not at all, before or after the form's validation.
  /// </summary>
  public enum MappingsExecutionMode
  {
    None,
    BeforeValidation,
    AfterValidation
  }

  /// <summary>
  /// Several form actions run one after another, after the form's validations of the given kind.
  /// </summary>
  [Serializable]
  public class CompositeActionData : FormActionData, ICompositeActionData
  {
    public List<ButtonActionData> ActionList { get; set; } = new List<ButtonActionData>();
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
