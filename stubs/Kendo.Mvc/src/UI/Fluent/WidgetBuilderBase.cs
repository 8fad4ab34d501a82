// Stand-in for Kendo.Mvc's fluent widget builders (Kendo.Mvc, not served): each builder sets up one
// widget and renders it when written to a view.
using System.Collections.Generic;
using System.Web;
using Kendo.Mvc.Extensions;

namespace Kendo.Mvc.UI.Fluent {
  public abstract class WidgetBuilderBase<TViewComponent, TBuilder> : IHtmlString
    where TViewComponent : WidgetBase where TBuilder : WidgetBuilderBase<TViewComponent, TBuilder> {
    protected WidgetBuilderBase(TViewComponent a_component) {
      Component = a_component;
    }

    protected TViewComponent Component { get; }

    public TViewComponent ToComponent() => Component;

    public TBuilder Name(string a_componentName) {
      Component.Name = a_componentName;
      return (TBuilder)this;
    }

    /// <summary>
    /// Replaces the HTML attributes with the public properties of <paramref name="a_attributes"/>.
    /// </summary>
    public TBuilder HtmlAttributes(object a_attributes) {
      Component.HtmlAttributes.Clear();
      Component.HtmlAttributes.Merge(a_attributes);
      return (TBuilder)this;
    }

    /// <summary>
    /// Replaces the HTML attributes.
    /// </summary>
    public TBuilder HtmlAttributes(IDictionary<string, object> a_attributes) {
      Component.HtmlAttributes.Clear();
      Component.HtmlAttributes.Merge(a_attributes);
      return (TBuilder)this;
    }

    public string ToHtmlString() => Component.ToHtmlString();

    public void Render() => Component.Render();
  }
}
