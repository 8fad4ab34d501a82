// Stand-in for Kendo.Mvc's grid commands (Kendo.Mvc, not served): a row command and a toolbar
// command of a grid, each with its name, text and HTML attributes.
using System.Collections.Generic;

namespace Kendo.Mvc.UI {
  public class GridCustomActionCommand<T> where T : class {
    public string Name { get; set; }
    public string Text { get; set; }
    public IDictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();
  }

  public class GridToolBarCustomCommand<T> where T : class {
    public string Name { get; set; }
    public string Text { get; set; }
    public IDictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();
  }
}
