// Stand-in for Kendo.Mvc's widget base (Kendo.Mvc, not served): a widget renders its HTML element
// and the script that turns it into a Kendo UI widget on the client.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace Kendo.Mvc.UI {
  public abstract class WidgetBase : IHtmlString {
    private static readonly JavaScriptSerializer Sm_serializer = new JavaScriptSerializer();

    protected WidgetBase(ViewContext a_viewContext) {
      ViewContext = a_viewContext;
    }

    public ViewContext ViewContext { get; }
    public string Name { get; set; }
    public IDictionary<string, object> HtmlAttributes { get; } = new RouteValueDictionaryLike();

    /// <summary>
    /// Client event handlers: the event name and the JavaScript (a function name or a function) that handles it.
    /// </summary>
    public IDictionary<string, string> Events { get; } = new Dictionary<string, string>();

    /// <summary>
    /// The element id: the name with '.', '[' and ']' replaced by '_'.
    /// </summary>
    public string Id => (Name ?? string.Empty).Replace('.', '_').Replace('[', '_').Replace(']', '_');

    /// <summary>
    /// The Kendo UI jQuery plug-in the start-up script calls, e.g. "kendoDropDownList".
    /// </summary>
    protected abstract string PluginName { get; }

    /// <summary>
    /// Writes the widget's element.
    /// </summary>
    protected abstract void WriteHtml(TextWriter a_writer);

    /// <summary>
    /// Adds the widget's options to the start-up script's option object.
    /// </summary>
    protected abstract void AddOptions(IDictionary<string, object> a_options);

    public string ToHtmlString() {
      using (var writer = new StringWriter()) {
        WriteTo(writer);
        return writer.ToString();
      }
    }

    public void Render() => WriteTo(ViewContext.Writer);

    private void WriteTo(TextWriter a_writer) {
      if (string.IsNullOrEmpty(Name))
        throw new System.InvalidOperationException("A Kendo widget needs a Name.");
      WriteHtml(a_writer);
      var options = new Dictionary<string, object>();
      AddOptions(options);
      var script = new StringBuilder("{");
      script.Append(string.Join(",", options.Where(a_pair => a_pair.Value != null)
        .Select(a_pair => Sm_serializer.Serialize(a_pair.Key) + ":" + Sm_serializer.Serialize(a_pair.Value))
        .Concat(Events.Select(a_pair => Sm_serializer.Serialize(a_pair.Key) + ":" + a_pair.Value))));
      script.Append('}');
      a_writer.Write($"<script>jQuery(function(){{jQuery(\"#{Id}\").{PluginName}({script});}});</script>");
    }

    /// <summary>
    /// Writes a start tag with the id, name and HTML attributes.
    /// </summary>
    protected void WriteStartTag(TextWriter a_writer, string a_tagName, bool a_selfClosing, IDictionary<string, object> a_extra = null) {
      var tag = new TagBuilder(a_tagName);
      tag.MergeAttributes(HtmlAttributes, true);
      if (a_extra != null)
        tag.MergeAttributes(a_extra, false);
      tag.MergeAttribute("id", Id, true);
      a_writer.Write(tag.ToString(a_selfClosing ? TagRenderMode.SelfClosing : TagRenderMode.StartTag));
    }

    /// <summary>
    /// A string-keyed dictionary, case-insensitive like HTML attribute names.
    /// </summary>
    private sealed class RouteValueDictionaryLike : Dictionary<string, object> {
      public RouteValueDictionaryLike() : base(System.StringComparer.OrdinalIgnoreCase) {
      }
    }
  }
}
