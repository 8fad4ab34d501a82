// Stand-in for Kendo.Mvc's Button (Kendo.Mvc, not served): a button element turned into a
// kendoButton, with an icon and content.
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace Kendo.Mvc.UI {
  public class Button : WidgetBase {
    public Button(ViewContext a_viewContext) : base(a_viewContext) {
    }

    public string Icon { get; set; }
    public string Content { get; set; }

    protected override string PluginName => "kendoButton";

    protected override void WriteHtml(TextWriter a_writer) {
      WriteStartTag(a_writer, "button", false, new Dictionary<string, object> { { "type", "button" } });
      a_writer.Write(HttpUtility.HtmlEncode(Content));
      a_writer.Write("</button>");
    }

    protected override void AddOptions(IDictionary<string, object> a_options) {
      a_options["icon"] = Icon;
    }
  }
}
