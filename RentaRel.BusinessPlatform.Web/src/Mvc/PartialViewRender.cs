/*
 * Renders a controller's partial views straight into the current HTTP response, outside the normal
 * MVC action pipeline. TryRenderView gets the controller from the DependencyResolver and builds
 * route data for it with Helpers.GetRouteData. It then finds the partial view by name and sets its
 * model. The model is either the one supplied or the Model of the PartialViewResult returned by
 * calling the public action method with the same name. An optional callback can change the
 * ViewContext before rendering. When no view is found, the public overloads write an inline
 * bordered error span naming the view instead. The TryRenderViewOrEmpty overloads also catch and
 * log every exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Web.Mvc
{
   public static class PartialViewRender<TController>
      where TController : Controller
   {
      #region Constants

      /// <summary>
      /// Format pattern whose {0} receives the requested view or action name. It is written as raw
      /// HTML into the response.
      /// </summary>
      private const string ViewDoesNotExistsMessagePattern = @"<span style='border: 1px solid red; padding: 2px'>Widok <b>{0}</b> nie istnieje.</span>";
      /// <summary>
      /// ASP.NET MVC reads this route data token to treat the request as a child action whose
      /// parent is the stored ViewContext.
      /// </summary>
      private const string ParentActionViewContext = "ParentActionViewContext";

      #endregion Constants

      #region Methods

      public static void RenderView(string view, Action<ViewContext> doSth = null)
      {
         RenderView(view, null, doSth);
      }

      public static void RenderView(string view, object model, Action<ViewContext> doSth = null)
      {
         // Only the file name without extension is used as the view name, so
         // "~/Views/Home/Summary.cshtml" looks up "Summary". A null model becomes a plain object,
         // so the action method is never invoked on this path.
         if (!TryRenderView(Path.GetFileNameWithoutExtension(view), model ?? new object(), doSth))
         {
            HttpContext.Current.Response.Output.WriteLine(ViewDoesNotExistsMessagePattern, view);
         }
      }

      public static void RenderView(System.Linq.Expressions.Expression<Func<TController, string>> expression, Action<ViewContext> doSth = null)
      {
         var actionName = GetActionName(expression);
         // A null model makes TryRenderView call the action method to obtain the model.
         if (!TryRenderView(actionName, null, doSth))
         {
            HttpContext.Current.Response.Output.WriteLine(ViewDoesNotExistsMessagePattern, actionName);
         }
      }

      public static void TryRenderViewOrEmpty(System.Linq.Expressions.Expression<Func<TController, string>> expression, Action<ViewContext> doSth = null)
      {
         try
         {
            var actionName = GetActionName(expression);
            // Passing a plain object skips calling the action, so only the view itself is
            // rendered.
            if (!TryRenderView(actionName, new object(), doSth))
            {
               HttpContext.Current.Response.Output.WriteLine(ViewDoesNotExistsMessagePattern, actionName);
            }
         }
         catch (Exception ex)
         {
            Logger.Current.LogError("TryRenderViewOrEmpty an error has occurred", ex);
         }
      }

      public static void TryRenderViewOrEmpty(string view, Action<ViewContext> doSth = null)
      {
         try
         {
            if (!TryRenderView(Path.GetFileNameWithoutExtension(view), new object(), doSth))
            {
               HttpContext.Current.Response.Output.WriteLine(ViewDoesNotExistsMessagePattern, view);
            }
         }
         catch (Exception ex)
         {
            Logger.Current.LogError("TryRenderViewOrEmpty an error has occurred", ex);
         }
      }

      private static bool TryRenderView(string actionName, object model, Action<ViewContext> doSth = null)
      {
         // The controller is disposed when rendering ends, so the view must not keep a reference
         // to it beyond this call.
         using (var controller = DependencyResolver.Current.GetService<TController>())
         {
            var routeData = Helpers.GetRouteData(actionName, typeof(TController));
            var httpContext = new HttpContextWrapper(HttpContext.Current);

            var viewData = new ViewDataDictionary();

            var requestContext = new RequestContext(httpContext, routeData);

            // The matching route is attached only when the route table can build a virtual path
            // for these values. Otherwise routeData.Route stays unset.
            var virtualPath = System.Web.Routing.RouteTable.Routes.GetVirtualPath(requestContext, routeData.Values);
            if (virtualPath != null)
            {
               routeData.Route = virtualPath.Route;
            }

            controller.ControllerContext = new ControllerContext(requestContext, controller);

            // The partial view is looked up by action name in every registered view engine, using
            // the controller context just built.
            var view = ViewEngines.Engines.FindPartialView(controller.ControllerContext, actionName).View;

            if (view == null)
            {
               return false;
            }

            var viewContext = new ViewContext(controller.ControllerContext, view, viewData, new TempDataDictionary(), httpContext.Response.Output);

            routeData.DataTokens[ParentActionViewContext] = viewContext;

            // With no model, the public instance method named actionName is called with no
            // arguments. Its result must be a PartialViewResult or null; a null result gives a
            // null model, and any other result type throws InvalidCastException.
            viewData.Model = model ?? ((PartialViewResult)GetActionMethodInfo(actionName).Invoke(controller, new object[] { }))?.Model;

            // The callback runs after the model is set and before rendering, so it can still
            // change ViewData or the ViewContext.
            if (doSth != null)
            {
               doSth(viewContext);
            }

            view.Render(viewContext, HttpContext.Current.Response.Output);

            return true;
         }
      }
      #endregion

      private static string GetActionName(System.Linq.Expressions.Expression<Func<TController, string>> expression)
      {
         // The lambda body must be a constant, such as c => "Summary". A body that calls a member
         // makes the cast throw InvalidCastException.
         var actionName = ((System.Linq.Expressions.ConstantExpression)expression.Body).Value?.ToString();
         if (string.IsNullOrEmpty(actionName))
         {
            throw new ArgumentNullException("actionName");
         }
         return actionName;
      }

      private static MethodInfo GetActionMethodInfo(string actionName)
      {
         // Only public instance methods are searched. An action with no such method throws the
         // ArgumentException below.
         var method = typeof(TController).GetMethod(actionName, BindingFlags.Instance | BindingFlags.Public);
         if (method == null)
         {
            throw new ArgumentException("Akcja " + actionName + " nie odnaleziona.", "actionName");
         }

         return method;
      }
   }
}
