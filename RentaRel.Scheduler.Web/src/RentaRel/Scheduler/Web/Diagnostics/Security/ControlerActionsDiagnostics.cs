/*
 * Checks by reflection that controller actions carry the expected security attributes, for
 * diagnostics that list offenders. Each check walks the controllers from SolutionHelper and keeps
 * public instance methods declared on the controller itself that return an ActionResult. It drops
 * the ones already covered and joins the rest, as Namespace.Type.Method with newlines, into the
 * out string. A check returns true and leaves the string null when nothing is found, and an
 * overloaded action is listed once per overload.
 */
namespace RentaRel.Scheduler.Web.Diagnostics.Security
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using System.Threading.Tasks;
  using System.Web.Mvc;

  using Framework.Mvc.Filters.Attributes;

  using Helpers;

  public static class ControlerActionsDiagnostics
  {
    #region Member Functions

    public static bool AllControllerActionsHaveRightsAttribute(out string invalidActionsList)
    {
      invalidActionsList = null;

      var actionList = new List<string>();

      foreach (var controllerType in ControllerTypes)
      {
        // Any one of these attributes on the controller or a base class exempts all of its
        // actions, so actions are only looked at in unmarked controllers.
        if (
        !controllerType.IsDefined(typeof(PermissionsAttribute), true)
        && !controllerType.IsDefined(typeof(DynamicRights), true)
        && !controllerType.IsDefined(typeof(AllowAnonymousAttribute), true)
        && !controllerType.IsDefined(typeof(AuthorizeAttribute), true)
        && !controllerType.IsDefined(typeof(NonActionAttribute), true))
        {
          actionList.AddRange(Array.FindAll(controllerType.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance), ReturnsActionResult)
          .Where(a =>
            a.GetCustomAttribute<NonActionAttribute>(true) == null
            && a.GetCustomAttribute<PermissionsAttribute>(true) == null
            && a.GetCustomAttribute<DynamicRights>(true) == null
            && a.GetCustomAttribute<AllowAnonymousAttribute>(true) == null
            && a.GetCustomAttribute<AuthorizeAttribute>(true) == null).Select(a => controllerType.FullName + "." + a.Name).ToList());
        }
      }

      if (actionList.Any())
      {
        invalidActionsList = String.Join("\n", actionList) ?? "";
        return false;
      }

      return true;
    }


    /// <summary>
    /// Same pattern as the rights check, but an action passes with HttpGet or HttpPost on itself or
    /// on its controller.
    /// </summary>
    public static bool AllControllerActionsHaveRequestMethodAttribute(out string invalidActionsList)
    {
      invalidActionsList = null;

      var actionList = new List<string>();

      foreach (var controllerType in ControllerTypes)
      {
        if (
          !controllerType.IsDefined(typeof(HttpPostAttribute), true)
          && !controllerType.IsDefined(typeof(HttpGetAttribute), true)
          && !controllerType.IsDefined(typeof(NonActionAttribute), true)
          )
        {
          actionList.AddRange(Array.FindAll(controllerType.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance), ReturnsActionResult)
          .Where(a =>
            a.GetCustomAttribute<NonActionAttribute>(true) == null
            &&
            a.GetCustomAttribute<HttpPostAttribute>(true) == null
            &&
            a.GetCustomAttribute<HttpGetAttribute>(true) == null)
          .Select(a => controllerType.FullName + "." + a.Name)
          .ToList());
        }
      }

      if (actionList.Any())
      {
        invalidActionsList = String.Join("\n", actionList) ?? "";
        return false;
      }
      return true;
    }


    public static bool AllControllerActionsHaveValidateAntiForgeryTokenAttribute(out string invalidActionsList)
    {
      invalidActionsList = null;

      var actionList = new List<string>();

      foreach (var controllerType in ControllerTypes)
      {
        // There is no controller-level exemption here: every HttpPost action needs
        // ValidateAntiForgeryToken or must opt out with NoValidateAntiForgeryToken. Methods
        // without HttpPost on the method itself are not checked.
        actionList.AddRange(Array.FindAll(controllerType.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance), ReturnsActionResult)
          .Where(a =>
            a.GetCustomAttribute<HttpPostAttribute>(true) != null
            &&
            a.GetCustomAttribute<NonActionAttribute>(true) == null
            &&
            a.GetCustomAttribute<ValidateAntiForgeryTokenAttribute>(true) == null
            &&
            a.GetCustomAttribute<NoValidateAntiForgeryTokenAttribute>(true) == null)
        .Select(a => controllerType.FullName + "." + a.Name)
        .ToList());
      }

      if (actionList.Any())
      {
        invalidActionsList = String.Join("\n", actionList) ?? "";
        return false;
      }

      return true;
    }

    private static bool ReturnsActionResult(MethodInfo methodInfo)
    {
      var returnType = methodInfo.ReturnType;
      // Unwraps async actions: Task<JsonResult> is checked as JsonResult and passes, while a plain
      // Task, void or Task<string> fails and is never reported.
      if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
      {
        returnType = returnType.GetGenericArguments()[0];
      }
      return typeof(ActionResult).IsAssignableFrom(returnType);
    }
    #endregion


    #region Properties

    /// <summary>
    /// Re-scans the assembly on every read, so each check works on a fresh list.
    /// </summary>
    private static IEnumerable<Type> ControllerTypes
    {
      get
      {
        return SolutionHelper.Controllers();
      }
    }

    #endregion
  }
}
