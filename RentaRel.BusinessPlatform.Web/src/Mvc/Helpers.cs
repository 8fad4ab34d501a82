/*
 * Builds MVC route data and URLs for controllers laid out in the MvcCodeRouting style, where the
 * last namespace segment names the controller. Action names are turned into lower-case hyphenated
 * route segments. GetRouteData produces a stand-alone RouteData carrying the data tokens
 * MvcCodeRouting looks for. UrlHelper.GenerateUrl joins these with the current HttpContext to call
 * the MVC URL generator. Every UrlHelper call therefore needs a live HTTP request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MvcCodeRouting.ParameterBinding;
using RentaRel.Framework.Mvc.Routing;

namespace RentaRel.BusinessPlatform.Web.Mvc
{
   public static class Helpers
   {
      #region Methods

      internal static RouteData GetRouteData(string actionName, Type controllerType)
      {
         // The MvcCodeRouting tokens are set to empty values: no base route, an empty route
         // context and no parameter binders. This lets route data built outside a real request
         // pass through code that reads them.
         return new RouteData
         {
            Values =
            {
               {"action", ResolveActionName(actionName)},
               {"controller", GetControllerName(controllerType)}
            },
            DataTokens =
            {
               {"Namespaces", GetNamespaces(controllerType)},
               {"MvcCodeRouting.BaseRoute", null},
               {"MvcCodeRouting.RouteContext", string.Empty},
               {"MvcCodeRouting.ParameterBindings", new Dictionary<string, ParameterBinder>()}
            }
         };
      }

      internal static string ResolveActionName(string actionName)
      {
         // A hyphen is put before each run of capital letters, the result is lower-cased and any
         // leading hyphen is trimmed. Example: "ShowDetails" becomes "-Show-Details", then
         // "show-details". "GetURL" becomes "get-url", because "URL" is one run.
         return Regex.Replace(actionName, "([A-Z]+)", "-$0", RegexOptions.Compiled).ToLowerInvariant().TrimStart(new char[] { '-' });
      }

      internal static string GetControllerName(Type controllerType)
      {
         string namespaceName = controllerType.Namespace;
         // The last namespace segment wins, so a controller in "A.B.Orders" maps to "Orders". The
         // type name with "Controller" removed is used only for a type in the global namespace.
         return namespaceName != null ? namespaceName.Split('.').Last() : controllerType.Name.Replace("Controller", "");
      }

      internal static string[] GetNamespaces(Type controllerType)
      {
         return new[] { controllerType.Namespace };
      }

      #endregion Methods

      public static class UrlHelper
      {
         #region Methods

         public static string GenerateUrl<TController>(string actionName, IDictionary<string, object> arguments)
         {
            return GenerateUrl(actionName, typeof(TController), arguments);
         }

         /// <summary>
         /// The string goes to Type.GetType, so it must be a type name that Type.GetType can
         /// resolve, not just a namespace.
         /// </summary>
         public static string GenerateUrl(string actionName, string controllerNamespace, IDictionary<string, object> arguments)
         {
            return GenerateUrl(actionName, Type.GetType(controllerNamespace), arguments);
         }

         public static string GenerateUrl(string actionName, Type controllerType, IDictionary<string, object> arguments)
         {
            var routeName = string.Empty;
            var resolvedActionName = ResolveActionName(actionName);
            // The controller part comes from RouteValueDictionaryBuilder.GetRoute, not from
            // GetControllerName, so the URL and the route data built below may name the controller
            // differently.
            var controllerName = RouteValueDictionaryBuilder.GetRoute(controllerType);
            var routeValues = new RouteValueDictionary(arguments);
            var requestContext = new RequestContext(new HttpContextWrapper(System.Web.HttpContext.Current), GetRouteData(actionName, controllerType));
            // An empty route name lets the route table pick the first route that matches. The
            // final false asks MVC to include the values of the current request's route.
            return System.Web.Mvc.UrlHelper.GenerateUrl(routeName, resolvedActionName, controllerName, routeValues, System.Web.Routing.RouteTable.Routes, requestContext, false);
         }
         #endregion
      }
   }
}
