/*
 * Typed readers for IDataRecord columns, looked up by name. Each reads the value, returns null for
 * null or DBNull, and otherwise converts it with System.Convert. A column stored in another
 * numeric width, or as convertible text, is still accepted.
 */
using System;
using System.Data;

namespace RentaRel.Framework.Data
{
  /// <summary>
  /// Reads columns by name, giving <see langword="null"/> for database nulls.
  /// </summary>
  public static class DataReaderExtensions
  {
    public static string GetString(this IDataRecord a_record, string a_column)
    {
      var value = a_record[a_column];
      return value == null || value is DBNull ? null : Convert.ToString(value);
    }

    public static int? GetInt32(this IDataRecord a_record, string a_column)
    {
      var value = a_record[a_column];
      // Convert.ToInt32 throws OverflowException for a value outside the int range, for example
      // 3000000000 from a bigint column.
      return value == null || value is DBNull ? (int?)null : Convert.ToInt32(value);
    }

    public static long? GetInt64(this IDataRecord a_record, string a_column)
    {
      var value = a_record[a_column];
      return value == null || value is DBNull ? (long?)null : Convert.ToInt64(value);
    }

    public static bool? GetBoolean(this IDataRecord a_record, string a_column)
    {
      var value = a_record[a_column];
      return value == null || value is DBNull ? (bool?)null : Convert.ToBoolean(value);
    }

    public static Guid? GetGuid(this IDataRecord a_record, string a_column)
    {
      var value = a_record[a_column];
      // A Guid value is unboxed directly. Any other value is turned into text and parsed by the
      // Guid constructor, which throws FormatException if the text is not a GUID.
      return value == null || value is DBNull ? (Guid?)null : value is Guid ? (Guid)value : new Guid(Convert.ToString(value));
    }

    public static DateTime? GetDateTime(this IDataRecord a_record, string a_column)
    {
      var value = a_record[a_column];
      // A string value is parsed by Convert.ToDateTime using the current culture.
      return value == null || value is DBNull ? (DateTime?)null : Convert.ToDateTime(value);
    }
  }
}
