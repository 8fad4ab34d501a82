// Stands in for VTS2.Base.Expression.CustomCode.VtsFunctionProvider, which offers the public methods of a .NET type as formula functions.
using System;

namespace VTS2.Base.Expression.CustomCode {
  /// <summary>
  /// Offers the public methods of <see cref="Type"/> as formula functions.
  /// </summary>
  public class VtsFunctionProvider {
    /// <summary>
    /// Offers the methods of <paramref name="a_type"/>; instance methods run on <paramref name="a_instance"/>.
    /// </summary>
    public VtsFunctionProvider(Type a_type, object a_instance) {
      Type = a_type;
      Instance = a_instance;
    }

    /// <summary>
    /// Gets the type whose methods are offered.
    /// </summary>
    public Type Type { get; }

    /// <summary>
    /// Gets the object instance methods run on.
    /// </summary>
    public object Instance { get; }
  }
}
