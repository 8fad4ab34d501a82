using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Validation.Format {
  /// <summary>
  /// Metody rozszerzające obiekt kolekcji System.Collections.*
  /// </summary>
  public static class FCollection
  {
    /// <summary>
    /// Łączy członków kolekcji do stringa.
    /// </summary>
    /// <typeparam name="T">Typ generyczny.</typeparam>
    /// <param name="a_collection">Obiekt rozszerzany</param>
    /// <param name="a_separator">Separator</param>
    /// <returns>Stringowa reprezentacja kolekcji</returns>
    public static string Join<T>(this IEnumerable<T> a_collection, string a_separator)
    {
      // A null collection gives an empty string instead of causing an exception.
      if (a_collection != null)
      {
        // Each item is converted with FString.ToString, not object.ToString.
        IEnumerable<string> converted = from t in a_collection select FString.ToString(t);
        return string.Join(a_separator, converted.ToArray());
      }
      return string.Empty;
    }
    /// <summary>
    /// Łączy członków kolekcji do stringa.
    /// </summary>
    /// <param name="a_collection">Obiekt rozszerzany</param>
    /// <param name="a_separator">Separator</param>
    /// <returns>Stringowa reprezentacja kolekcji</returns>
    public static string Join(this IEnumerable a_collection, string a_separator)
    {
      if (a_collection != null)
      {
        List<string> converted = new List<string>();
        // Non-generic sequences are handled the same way, one boxed object at a time.
        foreach (object t in a_collection)
        {
          converted.Add(FString.ToString(t));
        }
        return string.Join(a_separator, converted.ToArray());
      }
      return string.Empty;
    }
  }
}
