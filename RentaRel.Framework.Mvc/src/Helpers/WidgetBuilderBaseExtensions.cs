/*
 * Adds fluent HTML-attribute helpers to any Kendo widget builder. Each helper changes the
 * attributes of the widget the builder wraps and returns the same builder, cast to its concrete
 * type, so chaining can continue.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Kendo.Mvc.UI.Fluent;
namespace RentaRel.Framework.Mvc.Helpers
{
    public static class WidgetBuilderBaseExtensions
    {
        public static TBuilder AddHtmlAttribute<TViewComponent, TBuilder>(this WidgetBuilderBase<TViewComponent, TBuilder> @this, string name, object value) where TViewComponent : WidgetBase where TBuilder : WidgetBuilderBase<TViewComponent, TBuilder>
        {
            @this.ToComponent().HtmlAttributes.Add(name, value);
            // The cast holds because TBuilder is constrained to derive from this same base builder
            // type.
            return (TBuilder) @this;
        }

        public static TBuilder MergeHtmlAttributes<TViewComponent, TBuilder>(this WidgetBuilderBase<TViewComponent, TBuilder> @this, object attributes) where TViewComponent : WidgetBase where TBuilder : WidgetBuilderBase<TViewComponent, TBuilder>
        {
            var htmlAttributes = @this.ToComponent().HtmlAttributes;
            htmlAttributes.Merge(attributes);
            return (TBuilder) @this;
        }
    }
}
