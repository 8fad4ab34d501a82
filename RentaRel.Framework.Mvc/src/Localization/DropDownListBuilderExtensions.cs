/*
 * Sets up a Kendo drop-down as the language picker. It lists LocalizationHelper.SupportedLanguages
 * with flag templates, preselects the current UI culture and calls a client-side handler when the
 * selection changes.
 */
using Kendo.Mvc.UI.Fluent;
using Newtonsoft.Json;
using RentaRel.Framework.Mvc.Extensions;
using RentaRel.Framework.Mvc.Resources;
namespace RentaRel.Framework.Mvc.Localization
{
    public static class DropDownListBuilderExtensions
    {
        public static DropDownListBuilder Languages(this DropDownListBuilder dropDownListBuilder)
        {
            return dropDownListBuilder.Name("dropdown-language")
                .HtmlAttributes(new { style = "width: 50px" })
                .DataTextField("Name")
                .DataValueField("Culture")
                .BindTo(LocalizationHelper.SupportedLanguages)
                .Template("<div class='flag'><div class='flag-img #: data.FlagCode #'/><div/>")
                .ValueTemplate("<div class='flag'><div class='flag-img #: data.FlagCode #'/><div/>")
                .Value(System.Threading.Thread.CurrentThread.CurrentUICulture.Name)
                .Events(events => events
                    .Change("Mvc.Localization.onLanguageDropDownChange"));
        }
    }
}
