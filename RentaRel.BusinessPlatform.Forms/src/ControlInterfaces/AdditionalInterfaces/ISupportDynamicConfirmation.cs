using System.Collections.Generic;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;

namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces
{
  /// <summary>
  /// A control that can ask the user to confirm an action in a dialog of its own, on the server's request.
  /// </summary>
  public interface ISupportDynamicConfirmation
  {
    bool IsSupportedDynamicConfirmation { get; }
  }

  /// <summary>
  /// A control giving the value of its field.
  /// </summary>
  public interface IFieldValue
  {
  }

  /// <summary>
  /// A control raising custom events.
  /// </summary>
  public interface ICustomEventHandlerControl
  {
  }

  /// <summary>
  /// A list control repeating its controls for each element of a list in the record.
  /// </summary>
  public interface IRecurringListControl
  {
  }

  /// <summary>
  /// A control with rules of its own besides being obligatory.
  /// </summary>
  public interface IValidableControl
  {
    List<AdditionalFieldValidator> AddValidations { get; }
  }
}
