using System;

namespace RentaRel.BusinessPlatform.Guts.Utility.Enums {
  /// <summary>
  /// Leaves an enum value out of the values offered for choice (it can still be read and shown).
  /// </summary>
  [AttributeUsage(AttributeTargets.Enum, AllowMultiple = true)]
  public sealed class EnumExcludeAttribute : Attribute {
    /// <summary>
    /// Initializes a new instance of the <see cref="EnumExcludeAttribute"/> class.
    /// </summary>
    /// <param name="a_name">The name of the value to leave out.</param>
    public EnumExcludeAttribute(string a_name) {
      Name = a_name;
    }

    /// <summary>
    /// Gets the name of the value left out.
    /// </summary>
    public string Name { get; }
  }
}
