using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Api.Aggregates {
  /// <summary>
  /// Aggregate paths within a data space, written with backslashes from the root, e.g.
  /// "\Agregaty\Orders\Total".
  /// </summary>
  public static class AggregatePath {
    /// <summary>
    /// The separator between path parts.
    /// </summary>
    public const char Separator = '\\';

    /// <summary>
    /// The name of the record under the root that holds the aggregates.
    /// </summary>
    public const string RootPathName = "Agregaty";

    /// <summary>
    /// Splits a path into its parts, skipping empty ones ("\a\b" and "a/b" give a, b).
    /// </summary>
    public static IEnumerable<string> SplitPath(string a_path) {
      if (string.IsNullOrEmpty(a_path)) {
        return Enumerable.Empty<string>();
      }
      return a_path.Split(new[] { Separator, '/' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Appends <paramref name="a_name"/> (one or more parts) to <paramref name="a_path"/>; the
    /// result is always rooted, e.g. ("\Agregaty", "Total") gives "\Agregaty\Total".
    /// </summary>
    public static string Combine(string a_path, string a_name) {
      return Separator + string.Join(Separator.ToString(), SplitPath(a_path).Concat(SplitPath(a_name)));
    }

    /// <summary>
    /// A rooted name is kept as it is; a relative one is combined with <paramref name="a_basePath"/>.
    /// </summary>
    public static string GetFullPath(string a_name, string a_basePath) {
      if (a_name != null && a_name.StartsWith(Separator.ToString(), StringComparison.Ordinal)) {
        return Combine(a_name, null);
      }
      return Combine(a_basePath, a_name);
    }

    /// <summary>
    /// The last part of a path ("\Agregaty\Total" gives "Total").
    /// </summary>
    public static string GetLocalName(string a_path) {
      return SplitPath(a_path).LastOrDefault() ?? string.Empty;
    }

    /// <summary>
    /// The group of a file is the folder it lies in ("C:\sdo\Sales\Orders.sdo" gives "Sales").
    /// </summary>
    public static string GetGroupName(string a_filePath) {
      if (string.IsNullOrEmpty(a_filePath)) {
        return string.Empty;
      }
      var parts = a_filePath.Split(new[] { Separator, '/' }, StringSplitOptions.RemoveEmptyEntries);
      return parts.Length < 2 ? string.Empty : parts[parts.Length - 2];
    }
  }
}
