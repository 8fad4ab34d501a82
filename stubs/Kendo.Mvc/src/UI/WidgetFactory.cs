// Stand-in for Kendo.Mvc's entry point in views (Kendo.Mvc, not served): Html.Kendo() makes the
// widget builders.
using System.Web.Mvc;
using Kendo.Mvc.UI.Fluent;

namespace Kendo.Mvc.UI {
  public class WidgetFactory {
    public WidgetFactory(HtmlHelper a_htmlHelper) {
      HtmlHelper = a_htmlHelper;
    }

    public HtmlHelper HtmlHelper { get; }

    public virtual DropDownListBuilder DropDownList() => new DropDownListBuilder(new DropDownList(HtmlHelper.ViewContext));

    public virtual ButtonBuilder Button() => new ButtonBuilder(new Button(HtmlHelper.ViewContext));
  }

  public static class HtmlHelperExtension {
    public static WidgetFactory Kendo(this HtmlHelper a_helper) => new WidgetFactory(a_helper);
  }
}
