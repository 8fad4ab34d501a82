using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.archITekt.Core.Data;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract
{
  /// <summary>
  /// A text box of some kind of value.
  /// </summary>
  [Serializable]
  public abstract class TextBoxDefinition : DataBoundControlDefinition
  {
    public DynamicHandler OnChanged { get; set; }

    public bool AutoComplete { get; set; }
  }
}

namespace RentaRel.BusinessPlatform.Forms.ControlDefinitions
{
  /// <summary>
  /// A control showing and editing a field of the form's record, named by its data source path.
  /// </summary>
  [Serializable]
  public abstract class DataBoundControlDefinition : ControlDefinition
  {
    public VtsPathWrapper DataSource { get; set; }

    public DynamicValue<string> Description { get; set; } = new EmptyValue<string>();

    public DynamicValue<bool> IsObligatory { get; set; }

    public DynamicValue<string> IsObligatoryValidationMessage { get; set; }

    /// <summary>
    /// Bound to a field only the action after the form fills; such a control is never edited.
    /// </summary>
    public bool IsBoundToPostActionSchemaObject { get; set; }

    /// <summary>
    /// The field of the record's data structure the control is bound to, once the form knows it.
    /// </summary>
    [NonSerialized] private IFieldSpec m_boundField;

    public IFieldSpec BoundField
    {
      get { return m_boundField; }
      set { m_boundField = value; }
    }

    /// <summary>
    /// The field or record of the data structure the control is bound to, once the form knows it.
    /// </summary>
    [NonSerialized] private ISchemaObject m_boundSchemaObject;

    public ISchemaObject BoundSchemaObject
    {
      get { return m_boundSchemaObject; }
      set { m_boundSchemaObject = value; }
    }

    public List<AdditionalFieldValidator> AddValidations { get; set; } = new List<AdditionalFieldValidator>();

    /// <summary>
    /// Whether the control reads its record through the new data structures.
    /// </summary>
    public bool UseNewDataStructures { get; set; }

    /// <summary>
    /// The path from the form's record to the record holding the bound field, once the form knows it.
    /// </summary>
    [NonSerialized] private PathResolver m_parentResolver;

    public PathResolver ParentResolver
    {
      get { return m_parentResolver; }
      set { m_parentResolver = value; }
    }
  }

  [Serializable]
  public class StringTextBoxDefinition : TextBoxDefinition
  {
    public int NumberOfLines { get; set; } = 1;

    public bool IsSignsNumberVisible { get; set; }

    public bool MaskMode { get; set; }

    public int MaxLenghtLimitation { get; set; }
  }

  [Serializable]
  public class IntTextBoxDefinition : TextBoxDefinition
  {
    public NumberRangeLimitation RangeLimitation { get; set; }

    public bool ShowSpinners { get; set; }
  }

  [Serializable]
  public class DatePickerDefinition : TextBoxDefinition
  {
    public bool ShowCalendarButton { get; set; } = true;

    public int YearFrom { get; set; }

    public int YearTo { get; set; }

    public bool HideInReadOnlyMode { get; set; }
  }

  [Serializable]
  public class CheckBoxDefinition : DataBoundControlDefinition
  {
    public DynamicValue<string> AdditionalText { get; set; }

    public DynamicHandler OnElementChangedHandler { get; set; }

    public BoolControlKind ControlKind { get; set; }

    public DynamicValue<string> EmptyValueText { get; set; }
  }

  /// <summary>
  /// A text on the form.
  /// </summary>
  [Serializable]
  public class LabelDefinition : ControlDefinition
  {
    public DynamicValue<string> LabelText { get; set; }

    public bool HTMLEncode { get; set; } = true;

    public string AssociatedControlID { get; set; }
  }

  /// <summary>
  /// The place where the errors of the named controls are shown.
  /// </summary>
  [Serializable]
  public class ControlValidationSummaryDefinition : ControlDefinition
  {
    public List<string> ControlList { get; set; } = new List<string>();
  }
}
