using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Application.Contracts {
  /// <summary>
  /// The application's validation of typed data: its named input masks.
  /// </summary>
  public interface IDataValidator {
    /// <summary>
    /// Gets the masks by their names.
    /// </summary>
    Dictionary<string, string> Masks { get; }

    /// <summary>
    /// Gets the patterns (regular expressions) a value must match, by the names of the masks.
    /// </summary>
    Dictionary<string, string> Patterns { get; }

    /// <summary>
    /// Checks <paramref name="a_value"/> of the control <paramref name="a_control"/> against the mask and pattern
    /// named <paramref name="a_validation"/> (a value shorter than the mask passes only when
    /// <paramref name="a_allowShorter"/>); throws when it does not fit.
    /// </summary>
    void ValidateFieldValue(object a_control, string a_validation, object a_value, bool a_allowShorter);
  }
}
