// Stands in for VTS2.Core.CustomClass.CustomCodeReference, a .NET type whose methods a package's formulas may call.
using System;
using System.Linq;

namespace VTS2.Core.CustomClass {
  /// <summary>
  /// A .NET type whose public methods formulas call as Name.Method(...).
  /// </summary>
  public class CustomCodeReference {
    /// <summary>
    /// Gets or sets the prefix formulas use.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the full name of the assembly holding the type.
    /// </summary>
    public string AssemblyName { get; set; }

    /// <summary>
    /// Gets or sets the full type name.
    /// </summary>
    public string TypeName { get; set; }

    /// <summary>
    /// The type, from the loaded assemblies or by loading <see cref="AssemblyName"/>; null when
    /// it cannot be found.
    /// </summary>
    public Type ResolveType() {
      var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(TypeName)).FirstOrDefault(t => t != null);
      if (loaded != null) {
        return loaded;
      }
      try {
        return System.Reflection.Assembly.Load(AssemblyName).GetType(TypeName);
      } catch (Exception) {
        return null;
      }
    }
  }
}
