/*
 * Base Razor page that sets the request culture and marks the model's first property for focus
 * before rendering. It also gives helpers for ViewBag-backed title and body class, editor
 * attributes carrying "arch-form-control", and a breadcrumb reset script sent once per session.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using RentaRel.Framework.Mvc.Localization;
using RentaRel.Framework.Mvc.ViewPages;

namespace RentaRel.Framework.Mvc
{
    public abstract class MvcViewPage<TModel> : EntryPointsViewPage<TModel>
    {
        private const string BreadcrumbsClearedKey = "__breadcrumbs_cleared__";

        protected string PageTitle
        {
            get { return ViewBag.PageTitle; }
            set { ViewBag.PageTitle = value; }
        }

        protected string BodyClass
        {
            get { return ViewBag.BodyClass; }
            set { ViewBag.BodyClass = value; }
        }

        protected override void InitializePage()
        {
            LocalizationHelper.SetupCultureInfo(Request);
            // A null PropertyName means the page renders the top-level model rather than a nested
            // property template, so only then is its first property marked "has-focus".
            if (Html?.ViewData?.ModelMetadata != null && Html.ViewData.ModelMetadata.PropertyName == null)
            {
                var firstProperty = Html.ViewData.ModelMetadata.Properties.FirstOrDefault();
                if (firstProperty != null)
                    firstProperty.AdditionalValues["has-focus"] = true;
            }
            base.InitializePage();
        }

        protected IDictionary<string, object> GetEditorHtmlAttributes()
        {
            // An IDictionary passed in is changed in place; an anonymous object is converted
            // first. For example, class "wide" becomes "wide arch-form-control".
            var htmlAttributes = (ViewData["htmlAttributes"] as IDictionary<string, object> ?? HtmlHelper.AnonymousObjectToHtmlAttributes(ViewData["htmlAttributes"]));

            if (htmlAttributes.ContainsKey("class"))
            {
                htmlAttributes["class"] = $"{htmlAttributes["class"]} arch-form-control";
            }
            else
            {
                htmlAttributes["class"] = "arch-form-control";
            }
            return htmlAttributes;
        }

        protected MvcHtmlString ClearBreadcrumbs()
        {
            // The session flag keeps the clearing script to the first call in each session. Later
            // calls return empty markup.
            if (Session[BreadcrumbsClearedKey] == null)
            {
                Session[BreadcrumbsClearedKey] = true;
                return new MvcHtmlString($"<script>Mvc.Web.Breadcrumbs.manager.clearBreadcrumbs()</script>");
            }
            return MvcHtmlString.Empty;
        }
    }

    public abstract class MvcViewPage : MvcViewPage<object>
    {
    }
}
