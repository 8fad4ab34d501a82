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
  }
}
