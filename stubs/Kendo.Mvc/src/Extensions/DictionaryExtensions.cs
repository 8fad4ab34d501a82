// Stand-in for Kendo.Mvc's dictionary helpers (Kendo.Mvc, not served): merging attributes or route
// values into a dictionary.
using System.Collections.Generic;
using System.Web.Routing;

namespace Kendo.Mvc.Extensions {
  public static class DictionaryExtensions {
    /// <summary>
    /// Copies the entries of <paramref name="a_values"/> in; an existing key is overwritten when <paramref name="a_replaceExisting"/>.
    /// </summary>
    public static void Merge(this IDictionary<string, object> a_instance, IDictionary<string, object> a_values, bool a_replaceExisting = true) {
      if (a_values == null)
        return;
      foreach (var pair in a_values) {
        if (a_replaceExisting || !a_instance.ContainsKey(pair.Key))
          a_instance[pair.Key] = pair.Value;
      }
    }

    /// <summary>
    /// Copies the public properties of <paramref name="a_values"/> in (an underscore in a name becomes a dash).
    /// </summary>
    public static void Merge(this IDictionary<string, object> a_instance, object a_values, bool a_replaceExisting = true) {
      if (a_values == null)
        return;
      var values = a_values as IDictionary<string, object> ?? System.Web.Mvc.HtmlHelper.AnonymousObjectToHtmlAttributes(a_values);
      Merge(a_instance, values, a_replaceExisting);
    }
  }
}
