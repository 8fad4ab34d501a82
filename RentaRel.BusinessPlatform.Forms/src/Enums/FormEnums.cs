namespace RentaRel.BusinessPlatform.Forms.Enums
{
  /// <summary>
  /// What a form does about changes saved by others since it was loaded.
  /// </summary>
  public enum BeyondFormChangesMode
  {
    DetectDataModification,
    AlwaysReload
  }
}

namespace RentaRel.BusinessPlatform.Forms.Enums
{
  /// <summary>
  /// Which whole numbers a number field takes.
  /// </summary>
  public enum NumberRangeLimitation
  {
    None,
    NoLimitation = None,
    Negative,
    NegativeNotIncludingZero,
    Positve,
    PositveNotIncludingZero,
    OnlyNegativeNumbers = Negative,
    OnlyNegativeNumberOr0 = NegativeNotIncludingZero,
    OnlyPositiveNumbers = Positve,
    OnlyPositiveNumberOr0 = PositveNotIncludingZero
  }
}
