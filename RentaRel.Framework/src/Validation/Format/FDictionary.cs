using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.Validation.Format;
using System.Text;

namespace RentaRel.Framework.Validation.Format {
  /// <summary>
  /// Metody rozszerzające typ Dictionary&lt;TKey, TVal&gt;/IDictionary&lt;TKey, TVal&gt;
  /// </summary>
  public static class FDictionary
  {
    /// <summary>
    /// These defaults produce and read the "k1=v1;k2=v2" form.
    /// </summary>
    private const string DEFAULT_INNER_SPLITER = "=";
    private const string DEFAULT_OUTER_SPLITER = ";";
    /// <summary>
    /// Tworzy słownik na podstawie stringa zawierającego pary k-v.
    /// </summary>
    /// <param name="a_entries">Entries "k1=v1;k2=v2".</param>
    /// <param name="a_outerSpliter">Outer spliter.</param>
    /// <param name="a_innerSpliter">Inner spliter.</param>
    /// <returns></returns>
    public static IDictionary<string, string> ConvertToDictionary(this string a_entries, string a_outerSpliter,
                                                                  string a_innerSpliter)
    {
      Dictionary<string, string> result = new Dictionary<string, string>();
      // Null or empty input gives an empty dictionary without checking the splitters.
      if (string.IsNullOrEmpty(a_entries))
        return result;
      if (string.IsNullOrEmpty(a_outerSpliter) || string.IsNullOrEmpty(a_innerSpliter))
        throw new ArgumentException("Funkcja ConvertToDictionary ma niepoprawne argumenty");
      foreach (string entry in FString.Split(a_entries, a_outerSpliter))
      {
        string[] kv = FString.Split(entry, a_innerSpliter);
        // Every entry must contain exactly one inner splitter, so "a=b=c", a lone "a", or an empty
        // entry from a trailing ";" all cause an exception.
        if (kv.Length != 2)
          throw new ArgumentException("Funkcja ConvertToDictionary ma niepoprawne argumenty");
        // Keys and values are trimmed, and a key that appears twice after trimming makes Add
        // throw.
        result.Add(
          kv[0].Trim()
          , kv[1].Trim()
        );
      }
      return result;
    }

    /// <summary>
    /// Tworzy słownik na podstawie stringa zawierającego pary k-v.
    /// </summary>
    /// <param name="a_entries">Entries "k1=v1;k2=v2".</param>
    /// <param name="a_outerSpliter">Outer spliter.</param>
    /// <param name="a_innerSpliter">Inner spliter.</param>
    /// <returns></returns>
    public static IDictionary<string, string> ConvertToDictionary( this string a_entries, char a_outerSpliter, char a_innerSpliter )
        { return ConvertToDictionary( a_entries, a_outerSpliter.ToString(), a_innerSpliter.ToString());}
    /// <summary>
    /// Tworzy słownik na podstawie stringa zawierającego pary k-v.
    /// </summary>
    /// <param name="a_entries">Entries "k1=v1;k2=v2".</param>
    /// <returns></returns>
    public static IDictionary<string, string> ConvertToDictionary(this string a_entries)
    { return ConvertToDictionary(a_entries, DEFAULT_OUTER_SPLITER, DEFAULT_INNER_SPLITER); }
        /// <summary>
        /// Tworzy string z par k-v słownika.
        /// </summary>
        /// <param name="a_entries">Entries "k1=v1;k2=v2".</param>
        /// <param name="a_outerSpliter">Outer spliter.</param>
        /// <param name="a_innerSpliter">Inner spliter.</param>
        /// <returns></returns>
        public static string ConvertToString<TKey, TVal>(this IDictionary<TKey, TVal> a_entries, string a_outerSpliter, string a_innerSpliter)
    {
      if (string.IsNullOrEmpty(a_outerSpliter) || string.IsNullOrEmpty(a_innerSpliter))
        throw new ArgumentException("Funkcja ConvertToString ma niepoprawne argumenty");
      var sb = new StringBuilder();
      if (a_entries != null)
      {
        foreach (var kv in a_entries)
        {
          // Splitters go only between entries, so the result has no leading or trailing outer
          // splitter.
          if (sb.Length > 0)
            sb.Append(a_outerSpliter);
          // Keys and values are written without escaping. Text containing a splitter will not read
          // back the same way through ConvertToDictionary.
          sb.AppendFormat("{0}{1}{2}"
            , kv.Key
            , a_innerSpliter
            , kv.Value
          );
        }
      }
      return sb.ToString();
    }
    /// <summary>
    /// Tworzy string z par k-v słownika.
    /// </summary>
    /// <param name="a_entries">Entries "k1=v1;k2=v2".</param>
    /// <param name="a_outerSpliter">Outer spliter.</param>
    /// <param name="a_innerSpliter">Inner spliter.</param>
    /// <returns></returns>
    public static string ConvertToString<TKey, TVal>(this IDictionary<TKey, TVal> a_entries, char a_outerSpliter, char a_innerSpliter)
    { return ConvertToString(a_entries, a_outerSpliter.ToString(), a_innerSpliter.ToString()); }
    /// <summary>
    /// Tworzy string z par k-v słownika.
    /// </summary>
    /// <param name="a_entries">Entries "k1=v1;k2=v2".</param>
    /// <returns></returns>
    public static string ConvertToString<TKey, TVal>(this IDictionary<TKey, TVal> a_entries)
    { return ConvertToString(a_entries, DEFAULT_OUTER_SPLITER, DEFAULT_INNER_SPLITER); }
    /// <summary>
    /// Tworzy string z par k-v słownika.
    /// </summary>
    /// <param name="a_entries">Entries "k1=v1;k2=v2".</param>
    /// <param name="a_outerSpliter">Outer spliter.</param>
    /// <param name="a_innerSpliter">Inner spliter.</param>
    /// <returns></returns>
    public static string ConvertToString(this IDictionary a_entries, string a_outerSpliter, string a_innerSpliter)
    {
      // Splitters are checked even when a_entries is null, to keep the same rule as the generic
      // overload.
      if (string.IsNullOrEmpty(a_outerSpliter) || string.IsNullOrEmpty(a_innerSpliter))
        throw new ArgumentException("Funkcja ConvertToString ma niepoprawne argumenty");
      var sb = new StringBuilder();
      if (a_entries != null)
      {
        foreach(DictionaryEntry kv in a_entries)
        {
          if (sb.Length > 0)
            sb.Append(a_outerSpliter);
          sb.AppendFormat("{0}{1}{2}"
                          , kv.Key
                          , a_innerSpliter
                          , kv.Value
                          );
        }
      }
      return sb.ToString();
    }
    /// <summary>
    /// Tworzy string z par k-v słownika.
    /// </summary>
    /// <param name="a_entries">Entries "k1=v1;k2=v2".</param>
    /// <param name="a_outerSpliter">Outer spliter.</param>
    /// <param name="a_innerSpliter">Inner spliter.</param>
    /// <returns></returns>
    public static string ConvertToString(this IDictionary a_entries, char a_outerSpliter, char a_innerSpliter)
    { return ConvertToString(a_entries, a_outerSpliter.ToString(), a_innerSpliter.ToString()); }
    /// <summary>
    /// Tworzy string z par k-v słownika.
    /// </summary>
    /// <param name="a_entries">Entries "k1=v1;k2=v2".</param>
    /// <returns></returns>
    public static string ConvertToString(this IDictionary a_entries)
    { return ConvertToString(a_entries, DEFAULT_OUTER_SPLITER, DEFAULT_INNER_SPLITER); }
  }
}
