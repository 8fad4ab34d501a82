using System;

namespace RentaRel.BusinessPlatform.Common.Validation {
  /// <summary>
  /// A rule a stored property of a definition must meet; checked by
  /// <see cref="ValidationExtensions.Validate"/>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
  public abstract class ValidatorAttribute : Attribute {
    /// <summary>
    /// Gets or sets a tag naming the rule's group.
    /// </summary>
    public string Tag { get; set; }

    /// <summary>
    /// Checks a property's value.
    /// </summary>
    /// <param name="a_value">The value.</param>
    /// <param name="a_name">The property's name, for the message.</param>
    /// <returns>The error message, or <see langword="null"/> when the value meets the rule.</returns>
    public abstract string Validate(object a_value, string a_name);
  }
}
