using System;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Common.Formula.Extensions
{
  /// <summary>
  /// Helpers of a formula configuration.
  /// </summary>
  public static class FormulaConfigurationExtensions
  {
    /// <summary>
    /// A formula that read a missing value (a null reference) told with the control it was computed for; null for
    /// any other fault, which the caller rethrows as it is.
    /// </summary>
    public static Exception CreateFormulaExtendedNullException(this FormulaConfiguration a_configuration, Exception a_exception)
    {
      if (!(a_exception is NullReferenceException))
        return null;
      var control = a_configuration.GetData("CurrentControl");
      return new InvalidOperationException("A formula read a missing value" + (control == null ? "." : " for " + control + "."), a_exception);
    }
  }
}
