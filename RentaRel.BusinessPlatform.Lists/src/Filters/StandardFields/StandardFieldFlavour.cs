/*
 * Defines the serializable definitions (flavours) of a list's standard filter fields: a base with
 * the settings every filter shares (column, title, CSS classes, size, auto-run, visibility and
 * default value) and subclasses that add the settings of one kind of filter.
 * StandardFieldFactory.CreateAssociatedObject looks up a definition's exact runtime type, not its
 * base types, so each subclass needs its own registration to build its filter object. Inherited
 * GroupId and Id place the filter in a filter group and identify its definition.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.Interfaces;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;

namespace RentaRel.BusinessPlatform.Lists.Filters.StandardFields {
  /// <summary>
  /// The definition of a standard filter field of a list.
  /// </summary>
  [Serializable]
  public class StandardFieldFlavour : BySubclassFlavour {
    public string FilterName { get; set; }
    public IColumn Column { get; set; }
    public List<IColumn> ColumnList { get; set; }
    public string LabelCellCssClass { get; set; }
    public string InputCellCssClass { get; set; }
    public string InputFieldCssClass { get; set; }
    public DynamicValue<string> Title { get; set; }
    /// <summary>
    /// Counted in columns of a filter-view row; Size.HalfRow is one column.
    /// </summary>
    public Size PrefferedSize { get; set; }
    /// <summary>
    /// NEVER and AUTO are aliases of Off and AutoRun, so a value read under either name compares
    /// equal to the other.
    /// </summary>
    public DynamicValue<FilterAutoRunStates> AutoRun { get; set; }
    public DynamicValue<bool> IsVisible { get; set; }
    /// <summary>
    /// A Value of IS_NULL_DEFAULT_VALUE or IS_NOT_NULL_DEFAULT_VALUE means the column is empty or
    /// not empty, not literal text; FilterDefaultValue.IsNullOrNotNull tells them apart.
    /// </summary>
    public DynamicValue<FilterDefaultValue> DefaultInputText { get; set; }
  }

  /// <summary>
  /// Adds no settings; its own type is what the factory registers a filter object for.
  /// </summary>
  [Serializable]
  public class BoolFieldSpecificFlavour : StandardFieldFlavour {
  }

  [Serializable]
  public class PeselFieldSpecificFlavour : StandardFieldFlavour {
    public string InputType { get; set; }
    public Restrict.OP CompareOperator { get; set; }
  }

  [Serializable]
  public class NipFieldSpecificFlavour : StandardFieldFlavour {
    public string InputType { get; set; }
    /// <summary>
    /// Defaults to false here, unlike the text flavour, where it starts as true.
    /// </summary>
    public bool ConvertToInputType { get; set; }
    public bool AddColumnWhenNotEmpty { get; set; }
    public NipFieldType NipTypeSelected { get; set; }
    public bool WithoutDashes { get; set; }
    public WildcardSearchMode WildcardSearch { get; set; }
  }

  [Serializable]
  public class RegonFieldSpecificFlavour : StandardFieldFlavour {
    public string InputType { get; set; }
    public Restrict.OP CompareOperator { get; set; }
    public RegonFieldType RegonType { get; set; }
  }

  [Serializable]
  public class ZipCodeFieldSpecificFlavour : StandardFieldFlavour {
    public string InputType { get; set; }
    public Restrict.OP CompareOperator { get; set; }
  }
}

namespace RentaRel.BusinessPlatform.Lists.Filters.StandardFields {
  /// <summary>
  /// The kinds of value a text filter takes.
  /// </summary>
  public enum InputType {
    /// <summary>
    /// TypeBasedCreationArgs maps Decimal to System.Decimal and Integer to System.Int32; String
    /// maps to null, which InputTypeDef.Create turns into string, so ConvertValue returns the typed
    /// text unchanged.
    /// </summary>
    String,
    Integer,
    Decimal
  }

  /// <summary>
  /// How a dictionary filter's combo box lets a value be picked.
  /// </summary>
  public enum ComboBoxType {
    Dropdown,
    EditableComboBox
  }

  [Serializable]
  public class TextFieldSpecificFlavour : StandardFieldFlavour {
    public InputType InputType { get; set; }
    public int? DecimalPrecision { get; set; }
    public bool ConvertToInputType { get; set; } = true;
    public bool AddColumnWhenNotEmpty { get; set; }
    public int MaximumLength { get; set; }
    public int MinimumLength { get; set; }
    /// <summary>
    /// InputTypeDef.Create resolves a non-empty InputType with Type.GetType and throws when the
    /// type cannot be found.
    /// </summary>
    public TypeBasedCreationArgs DelegateBasedInputType { get; set; }
    public TypeBasedCreationArgs CustomValidatorBasedInputType { get; set; }
    public bool PreserveInputTypeValidation { get; set; }
    public Restrict.OP CompareOperator { get; set; }
    public WildcardSearchMode WildcardSearch { get; set; }
  }

  [Serializable]
  public class DateFieldSpecificFlavour : StandardFieldFlavour {
    /// <summary>
    /// Starts as AreEqual, so a date filter compares for equality unless set otherwise.
    /// </summary>
    public Restrict.OP CompareMode { get; set; } = Restrict.OP.AreEqual;
    public bool CompareOperatorVisible { get; set; }
    public bool TimePartVisible { get; set; }
  }

  [Serializable]
  public class SubQueryFieldSpecificFlavour : StandardFieldFlavour {
    public string Sql { get; set; }
    public string ValueField { get; set; }
    public Restrict.OP Operator { get; set; }
  }

  /// <summary>
  /// A filter picking from a list of values, which may offer an empty value and several picks.
  /// </summary>
  [Serializable]
  public class StandardFlavourWithEmptyValue : StandardFieldFlavour {
    public bool ShowEmptyValue { get; set; }
    public bool Multiselect { get; set; }
    public bool SearchEnabled { get; set; }
    public double CacheTimeout { get; set; }
  }

  [Serializable]
  public class SqlSelectableListFieldSpecificFlavour : StandardFlavourWithEmptyValue {
    public string Sql { get; set; }
    public string TextField { get; set; }
    public string ValueField { get; set; }
    public Restrict.OP Operator { get; set; }
    /// <summary>
    /// This is AspxCommonInfrastructure.Common.WildcardSearchMode, a different type from the
    /// Filters.WildcardSearchMode used by the text and NIP flavours.
    /// </summary>
    public AspxCommonInfrastructure.Common.WildcardSearchMode WildcardSearch { get; set; }
  }

  [Serializable]
  public class SdmDicListFieldSpecificFlavour : StandardFlavourWithEmptyValue {
    public Guid DictionaryId { get; set; }
    public Guid CategoryId { get; set; }
    public Restrict.OP CompareOperator { get; set; }
    public bool LocalizedValue { get; set; }
    public ComboBoxType ComboBoxType { get; set; }
  }

  /// <summary>
  /// A custom filter control, named by its type.
  /// </summary>
  [Serializable]
  public class WrapperFieldSpecificFlavour : StandardFieldFlavour {
    public string SelectedControl { get; set; }
  }

  /// <summary>
  /// A filter's auto-run state given by a formula.
  /// </summary>
  [Serializable]
  public class VisibilityFormulaValue : FormulaValue<FilterAutoRunStates, FilterAutoRunStates> {
  }
}
