// Stands in for the extensions of VTS2.Base.Data.Map.SchemaMapInPlace: factories every map in place of the process
// takes extra operations from.
using System.Collections.Generic;

namespace VTS2.Base.Data.Map {
  /// <summary>
  /// Makes an extension of maps in place.
  /// </summary>
  public interface ISmipExtensionFactory {
  }

  public partial class SchemaMapInPlace {
    /// <summary>
    /// The extension factories of every map in place of the process.
    /// </summary>
    public static readonly List<ISmipExtensionFactory> GlobalExtensions = new List<ISmipExtensionFactory>();
  }
}
