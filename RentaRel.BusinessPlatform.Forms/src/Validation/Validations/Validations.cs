using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Forms.Validation.Validations
{
  /// <summary>
  /// A rule of a form checked by a formula: the message shown when its condition is false, whether it blocks the
  /// save, the controls it marks, and the rule checked against the record as it was before the action.
  /// </summary>
  public interface IFormulaValidation
  {
    Guid Id { get; }

    string Name { get; }

    DynamicValue<bool> Condition { get; }

    DynamicValue<string> TextToDisplay { get; }

    DynamicValue<bool> IsObligatory { get; }

    List<string> Controls { get; }

    IFormulaValidation PreActionValidator { get; }
  }

  /// <summary>
  /// A rule of a form between its fields.
  /// </summary>
  [Serializable]
  public class RelationValues : IFormulaValidation
  {
    public Guid Id { get; set; } = Guid.NewGuid();

    public string Name { get; set; }

    public DynamicValue<bool> Condition { get; set; }

    public DynamicValue<string> TextToDisplay { get; set; }

    public DynamicValue<bool> IsObligatory { get; set; }

    public List<string> Controls { get; set; } = new List<string>();

    /// <summary>
    /// The rule as checked before the action; the rule itself when none is set apart.
    /// </summary>
    public RelationValues PreAction { get; set; }

    IFormulaValidation IFormulaValidation.PreActionValidator => PreAction ?? this;
  }

  /// <summary>
  /// A rule of one field.
  /// </summary>
  [Serializable]
  public class AdditionalFieldValidator : RelationValues
  {
  }
}
