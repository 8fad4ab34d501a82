/*
 * Members take implicit values from 0 upward in the order listed, so inserting or reordering a
 * member changes the number of every member after it.
 */
namespace RentaRel.BusinessPlatform.Forms.Validation
{
  /// <summary>
  /// Which of a form's validations a check runs.
  /// </summary>
  public enum RequiedValidationType
  {
    /// <summary>
    /// Being first, Ok has the value 0, the default of any unset field of this type.
    /// </summary>
    Ok,
    Inteligentna,
    Zaawansowane,
    Formula,
    Obietnicowa,
    Reszta,
    OnlyRequiredField,
    RequiredWhenValueProvided,
    CheckThatCanBeEmqpty,
    SpecificValidations,
    SpecificValidationsSilent,
    SpecificValidationsOnParentSubform,
    SpecificValidationsOnHierarchyOfSubforms,
    SpecificValidationsAllSubforms,
    TempSpecificValidations
  }
}
