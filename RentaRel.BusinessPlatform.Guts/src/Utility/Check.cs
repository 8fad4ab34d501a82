using System.Linq;

namespace RentaRel.BusinessPlatform.Guts.Utility {
  /// <summary>
  /// Checks of identification numbers that tell what is wrong with a number.
  /// </summary>
  public static class Check {
    /// <summary>
    /// What a PESEL number check found; <see cref="None"/> when the number is right.
    /// </summary>
    public enum PeselValidation {
      None,
      InvalidFormat,
      NumberTooShort,
      NumberTooLong,
      InvalidCheckSumm
    }

    public static class CheckIdentyficator {
      /// <summary>
      /// Checks a PESEL number: digits only, eleven of them, and its check digit.
      /// </summary>
      public static PeselValidation CheckPesel(string a_pesel) {
        if (a_pesel.Any(c => c < '0' || c > '9'))
          return PeselValidation.InvalidFormat;
        if (a_pesel.Length < 11)
          return PeselValidation.NumberTooShort;
        if (a_pesel.Length > 11)
          return PeselValidation.NumberTooLong;
        return Framework.Validation.CheckIdentyficator.CheckPesel(a_pesel) ? PeselValidation.None : PeselValidation.InvalidCheckSumm;
      }
    }
  }
}
