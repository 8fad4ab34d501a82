using System;
using System.Linq;

namespace RentaRel.BusinessPlatform.Core {
  /// <summary>
  /// Turns platform element values into the target names the composition stages match on.
  /// </summary>
  public static class PlatformElementTypeExtensions {
    /// <summary>
    /// Gets the names of the single elements a value contains: a composite element such as
    /// <see cref="PlatformElementType.Platform"/> stands for every element it contains.
    /// </summary>
    public static string[] ToTargets(this PlatformElementType a_elementType) {
      return Enum.GetValues(typeof(PlatformElementType))
        .Cast<PlatformElementType>()
        .Where(a_element => IsSingle(a_element) && (a_elementType & a_element) == a_element)
        .Select(a_element => a_element.ToString())
        .ToArray();
    }

    private static bool IsSingle(PlatformElementType a_element) {
      var value = (int)a_element;
      return value != 0 && (value & (value - 1)) == 0;
    }
  }
}
