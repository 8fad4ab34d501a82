using System.Collections.Generic;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;

namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces
{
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
    /// <summary>
    /// The unique id of the element panel of the list holding the control of the given unique id.
    /// </summary>
    string GetBasePanelControlUniqueID(string a_controlUniqueId);
  }

  /// <summary>
  /// The data a form's mappings run with: the mapping thread data of the form's dynamic context.
  /// </summary>
  public interface IFormsMappingThreadData : VTS2.Base.Data.Map.SchemaMapInPlace.IMappingThreadData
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
