/*
 * Each call passes unchanged to the framework's StringSerialization, so values encoded, joined or
 * compressed here match what the framework's own code writes and reads.
 */
using System.Collections.Generic;
using Core = RentaRel.Framework.Web.Core.StringSerialization;

namespace RentaRel.BusinessPlatform.Common {
  /// <summary>
  /// The business platform's name for the compact string encoding of simple values (RentaRel.Framework.Web.Core's).
  /// </summary>
  public static class StringSerialization {
    public static string Serialize<T>(T a_value) => Core.Serialize(a_value);

    /// <summary>
    /// Reads back a string made by Serialize; the same T must be given, since the type comes only
    /// from the caller.
    /// </summary>
    public static T Deserialize<T>(string a_value) => Core.Deserialize<T>(a_value);

    public static string SerializationJoin(ICollection<object> a_values) => Core.SerializationJoin(a_values);

    public static string[] SerializationSplit(string a_value) => Core.SerializationSplit(a_value);

    public static byte[] Compress(byte[] a_data) => Core.Compress(a_data);

    public static byte[] Decompress(byte[] a_data) => Core.Decompress(a_data);
  }
}
