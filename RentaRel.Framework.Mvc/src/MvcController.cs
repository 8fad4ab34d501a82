/*
 * Controller base that adds model-prefixed partial views, a checked Redirect and a JSON result for
 * API actions. All PartialViewFor overloads funnel into the four-argument one. That method renders
 * a partial for one property of a view model, with field names prefixed by the property's
 * expression text. Redirect sends non-local URLs through a configured regex whitelist and
 * otherwise falls back to a known route. JsonApi wraps data in a private JsonResult subclass that
 * serializes with Json.NET.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using RentaRel.Framework.Mvc.ConfigurationSections;
using RentaRel.Framework.Mvc.Helpers.Elements;
using RentaRel.Framework.Mvc.Routing;
using RentaRel.Framework.Validation.Format;

namespace RentaRel.Framework.Mvc
{
    public class MvcController : RedirectController
    {
        protected ActionResult PartialViewFor<TViewModel, TProperty>(Expression<Func<TViewModel, TProperty>> expression)
        {
            return PartialViewFor(null, default(TProperty), expression);
        }

        protected ActionResult PartialViewFor<TViewModel, TProperty>(string view, Expression<Func<TViewModel, TProperty>> expression)
        {
            return PartialViewFor(view, default(TProperty), expression);
        }

        protected ActionResult PartialViewFor<TViewModel, TProperty>(TProperty model, Expression<Func<TViewModel, TProperty>> expression)
        {
            return PartialViewFor(null, model, expression);
        }

        /// <summary>
        /// Controller.PartialView stores a non-null model in the controller's ViewData, and the new
        /// dictionary is built from that ViewData. Its HtmlFieldPrefix gives the partial's inputs
        /// names nested under the expression, so they bind back to TViewModel.
        /// </summary>
        protected ActionResult PartialViewFor<TViewModel, TProperty>(string view, TProperty model, Expression<Func<TViewModel, TProperty>> expression)
        {
            string htmlFieldPrefix = CustomExpressionHelper.GetExpressionText(expression);
            var result = PartialView(view, model);
            result.ViewData = new ViewDataDictionary<TProperty>(ViewData) { TemplateInfo = new TemplateInfo { HtmlFieldPrefix = htmlFieldPrefix } };
            return result;
        }

        protected RouteValueDictionary GetRouteValueFromQueryString()
        {
            // A bare query key such as "?flag" appears as a null key and is skipped.
            // Repeated keys arrive already comma-joined.
            return new RouteValueDictionary(this.HttpContext.Request.QueryString.AllKeys.Where(item => item != null).ToDictionary(item => item, 
                item => (object)this.HttpContext.Request.QueryString[item]));
        }

        /// <summary>
        /// Hides the base Redirect for derived controllers. A URL passes when it is local, or when
        /// it is non-empty and matches a whitelist entry, which is wrapped as "^(?:entry).*" so it
        /// must match from the first character. Any other URL goes to the "Default" route with the
        /// current query values, or to HomeController.Index if that route is missing.
        /// </summary>
        protected ActionResult Redirect(string url)
        {
            if (this.Url.IsLocalUrl(url) || (!string.IsNullOrEmpty(url) && SecurityMvcWebConfigurationSection.Current.RedirectWhiteList.Any<string>(x => Regex.IsMatch(url, "^(?:" + x + ").*"))))
                return base.Redirect(url);
            if (RouteTable.Routes["Default"] == null)
                return this.RedirectToAction<Features.Home.HomeController>(x => x.Index());
            return this.RedirectToRoute("Default", this.GetRouteValueFromQueryString());
        }

        protected ActionResult JsonApi(object result) => new JsonResultApi
        {
            Data = result
        };

        private class JsonResultApi : JsonResult
        {
            private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
            {
                Converters = { new StringEnumConverter() },
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            /// <summary>
            /// Writes the body directly instead of calling the base ExecuteResult. Enums are
            /// written as strings and property names in camelCase.
            /// </summary>
            public override void ExecuteResult(ControllerContext context)
            {
                HttpResponseBase response = context.HttpContext.Response;
                response.ContentType = "application/json";

                response.Write(JsonConvert.SerializeObject(Data, Settings));
            }
        }
    }
}
