using System;
using System.ComponentModel;

namespace RentaRel.Framework.Utilities
{
  /// <summary>
  /// General extensions for membership tests and for conversion through TypeConverter.
  /// </summary>
  public static class ObjectExtensions
  {
    /// <summary>
    /// Determines whether a value is equal to any the given values.
    /// </summary>
    ///<param name="a_obj">The value to be checked</param>
    /// <param name="a_values">The values to check against.</param>
    /// <returns>true if [contains the specified value]; otherwise, false.</returns>
    public static bool EqualsAny<T>(this T a_obj, params T[] a_values)
    {      
      // Uses default equality for T. A null a_values array throws ArgumentNullException, and an
      // empty one returns false.
      return Array.IndexOf(a_values, a_obj) != -1;
    }

    /// <summary>
    /// Determines whether a value is not equal to any the given values.
    /// </summary>
    ///<param name="a_obj">The value to be checked</param>
    /// <param name="a_values">The values to check against.</param>
    /// <returns>true if [does not contain the specified value]; otherwise, false.</returns>
    public static bool EqualsNone<T>(this T a_obj, params T[] a_values)
    {      
      return !a_obj.EqualsAny(a_values);
    }

    /// <summary>
    /// Converts a value to specified type
    /// In case of problems default value is returned
    /// </summary>    
    /// <param name="a_value">Value to convert</param>
    public static T ConvertTo<T>(this object a_value)
    {
      return a_value.ConvertTo<T>(default(T));
    }

    /// <summary>
    /// Converts a value to specified type
    /// In case of problems default value is returned
    /// </summary>    
    /// <param name="a_value">Value to convert</param>
    /// <param name="a_defaultValue">Default value to return in case of failure</param>    
    public static T ConvertTo<T>(this object a_value, T a_defaultValue)
    {
      // A null input always returns the default. An unsupported pair also returns the default, but
      // an exception raised inside a converter propagates.
      if (a_value != null)
      {
        Type type = typeof(T);

        // The source type's converter is tried first, then the target type's converter from the
        // source type. For example, the string "12" reaches int through
        // Int32Converter.ConvertFrom.
        var typeConverter = TypeDescriptor.GetConverter(a_value);
        if (typeConverter != null && typeConverter.CanConvertTo(type))
          return (T)typeConverter.ConvertTo(a_value, type);

        typeConverter = TypeDescriptor.GetConverter(type);
        if (typeConverter != null && typeConverter.CanConvertFrom(a_value.GetType()))
          return (T)typeConverter.ConvertFrom(a_value);
      }

      return a_defaultValue;
    }

    /// <summary>
    /// Checks if the value can be converted to type T.
    /// </summary>
    /// <typeparam name="T">Type of the result variable</typeparam>
    /// <param name="a_value">Value to convert</param>
    /// <returns>True if value can be converted, otherwise - false.</returns>
    public static bool CanConvertTo<T>(this object a_value)
    {
      // Uses the same two-step lookup as ConvertTo, but only checks capability. A true result does
      // not guarantee that the value itself parses.
      if (a_value != null)
      {
        Type type = typeof(T);

        var typeConverter = TypeDescriptor.GetConverter(a_value);
        if (typeConverter != null && typeConverter.CanConvertTo(type))
          return true;

        typeConverter = TypeDescriptor.GetConverter(type);
        if (typeConverter != null && typeConverter.CanConvertFrom(a_value.GetType()))
          return true;
      }

      return false;
    }
  }
}
