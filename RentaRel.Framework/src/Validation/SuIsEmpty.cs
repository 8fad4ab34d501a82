using System;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Validation {
  /// <summary>
  /// Zbiór Metods rozszerzających String.IsEmpty() na pozostałe typy
  /// </summary>
  public static class SuIsEmpty {
    /// <summary>
    /// Determines whether the specified a_value is empty.
    /// </summary>
    /// <param name="a_value">The value.</param>
    /// <returns>
    ///   <c>true</c> if the specified a_value is empty; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsEmpty( this DateTime a_value )
    { return a_value == DateTime.MinValue; }
    /// <summary>
    /// Determines whether [is empty] [the specified a_value].
    /// </summary>
    /// <param name="a_value">The value.</param>
    /// <returns>
    ///   <c>true</c> if [is empty] [the specified a_value]; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsEmpty( this System.Collections.ICollection a_value )
    { return a_value == null || a_value.Count == 0; }
    /// <summary>
    /// Determines whether the specified a_value is empty.
    /// </summary>
    /// <param name="a_value">The value.</param>
    /// <returns>
    ///   <c>true</c> if the specified a_value is empty; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsEmpty( this Guid a_value )
    { return a_value == Guid.Empty; }
    /// <summary>
    /// Determines whether the specified a_value is null.
    /// </summary>
    /// <param name="a_value">The value.</param>
    /// <returns>
    ///   <c>true</c> if the specified a_value is null; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsNull( this object a_value )
    { return a_value == null; }
    /// <summary>
    /// Determines whether the specified a_value is DbNull.
    /// </summary>
    /// <param name="a_value">The value.</param>
    /// <returns>
    ///   <c>true</c> if the specified a_value is DbNull; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsDbNull( this object a_value )
    { return a_value == DBNull.Value; }
    /// <summary>
    /// Determines whether the specified a_value is blank.
    /// </summary>
    /// <param name="a_value">The value.</param>
    /// <returns>
    ///   <c>true</c> if the specified a_value is blank; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsBlank( this string a_value )
    { return a_value == null || a_value.Trim().Length == 0; }
  }
}
