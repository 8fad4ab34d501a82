// Stand-in for Kendo.Mvc's DropDownList (Kendo.Mvc, not served): an input turned into a
// kendoDropDownList, with local data, templates and a selected value.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web.Mvc;

namespace Kendo.Mvc.UI {
  public class DropDownList : WidgetBase {
    public DropDownList(ViewContext a_viewContext) : base(a_viewContext) {
    }

    public string DataTextField { get; set; }
    public string DataValueField { get; set; }
    public IEnumerable BindTo { get; set; }
    public string Template { get; set; }
    public string ValueTemplate { get; set; }
    public string Value { get; set; }

    protected override string PluginName => "kendoDropDownList";

    protected override void WriteHtml(TextWriter a_writer) {
      var extra = new Dictionary<string, object> { { "name", Name } };
      if (Value != null)
        extra["value"] = Value;
      WriteStartTag(a_writer, "input", true, extra);
    }

    protected override void AddOptions(IDictionary<string, object> a_options) {
      a_options["dataTextField"] = DataTextField;
      a_options["dataValueField"] = DataValueField;
      a_options["dataSource"] = BindTo;
      a_options["template"] = Template;
      a_options["valueTemplate"] = ValueTemplate;
      a_options["value"] = Value;
    }
  }
}
