// Stand-in for MvcCodeRouting's routes (package MvcCodeRouting, not served): one route per
// controller, whose URL is the controller's namespace below the root namespace plus its name (left
// out when it repeats the last namespace segment), then the action (left out for the default
// action). A controller is referred to by its plain name or, from the application root, by
// "~~" and its dotted route key, e.g. "~~Account.LogIn".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MvcCodeRouting.Web.Mvc;

namespace MvcCodeRouting {
  public class CodeRoute : RouteBase {
    /// <summary>
    /// Data token holding the controller's route key.
    /// </summary>
    public const string ROUTE_KEY_TOKEN = "MvcCodeRouting.RouteKey";

    /// <summary>
    /// Data token holding the folder path ("Account/LogIn") under which the controller's views are looked up.
    /// </summary>
    public const string VIEWS_LOCATION_TOKEN = "MvcCodeRouting.ViewsLocation";

    private readonly string[] m_urlSegments;
    private readonly Dictionary<string, string> m_actionsByUrlSegment = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> m_urlSegmentsByAction = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    internal CodeRoute(Type a_controllerType, string[] a_baseRoute, bool a_atRoot, Func<RouteFormatterArgs, string> a_formatter) {
      ControllerType = a_controllerType;
      ControllerName = a_controllerType.Name.Substring(0, a_controllerType.Name.Length - "Controller".Length);
      var keySegments = a_baseRoute.Length > 0 && string.Equals(a_baseRoute.Last(), ControllerName, StringComparison.OrdinalIgnoreCase)
        ? a_baseRoute
        : a_baseRoute.Concat(new[] { ControllerName }).ToArray();
      RouteKey = string.Join(".", keySegments);
      ViewsLocation = string.Join("/", keySegments);

      string Format(string a_segment, RouteSegmentType a_type) =>
        a_formatter?.Invoke(new RouteFormatterArgs(a_segment, a_type, a_controllerType)) ?? a_segment;

      m_urlSegments = a_atRoot
        ? new string[0]
        : keySegments.Select((a_segment, a_index) =>
            Format(a_segment, a_index < a_baseRoute.Length ? RouteSegmentType.BaseRoute : RouteSegmentType.Controller)).ToArray();

      foreach (var action in GetActionNames(a_controllerType)) {
        var urlSegment = Format(action, RouteSegmentType.Action);
        m_actionsByUrlSegment[urlSegment] = action;
        m_urlSegmentsByAction[action] = urlSegment;
      }
      DefaultAction = GetDefaultAction(a_controllerType);
      RouteHandler = new MvcRouteHandler();
    }

    #region Properties

    public Type ControllerType { get; }
    public string ControllerName { get; }
    public string RouteKey { get; }
    public string ViewsLocation { get; }
    public string DefaultAction { get; }
    public IRouteHandler RouteHandler { get; set; }

    /// <summary>
    /// The URL of the controller relative to the application, without the action.
    /// </summary>
    public string Url => string.Join("/", m_urlSegments);

    #endregion

    public override RouteData GetRouteData(HttpContextBase a_httpContext) {
      var path = a_httpContext.Request.AppRelativeCurrentExecutionFilePath.Substring(2) + a_httpContext.Request.PathInfo;
      var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
      // Only the controller's own segments, plus at most one action segment, are matched in this
      // stub. MvcCodeRouting also maps action parameters marked [FromRoute] to further URL
      // segments, which are never read here.
      if (segments.Length < m_urlSegments.Length || segments.Length > m_urlSegments.Length + 1)
        return null;
      for (var i = 0; i < m_urlSegments.Length; i++) {
        if (!string.Equals(segments[i], m_urlSegments[i], StringComparison.OrdinalIgnoreCase))
          return null;
      }
      string action;
      if (segments.Length == m_urlSegments.Length)
        action = DefaultAction;
      else if (!m_actionsByUrlSegment.TryGetValue(segments[segments.Length - 1], out action))
        return null;
      if (action == null)
        return null;

      var routeData = new RouteData(this, RouteHandler);
      routeData.Values["controller"] = ControllerName;
      routeData.Values["action"] = action;
      AddDataTokens(routeData.DataTokens);
      return routeData;
    }

    public override VirtualPathData GetVirtualPath(RequestContext a_requestContext, RouteValueDictionary a_values) {
      var controller = a_values["controller"] as string;
      var action = a_values["action"] as string;
      if (controller == null || action == null || !RefersToThis(controller) || !m_urlSegmentsByAction.TryGetValue(action, out var actionSegment))
        return null;

      var path = new StringBuilder(Url);
      if (!string.Equals(action, DefaultAction, StringComparison.OrdinalIgnoreCase)) {
        if (path.Length > 0)
          path.Append('/');
        path.Append(actionSegment);
      }
      var query = a_values.Where(a_pair => a_pair.Value != null
                                         && !string.Equals(a_pair.Key, "controller", StringComparison.OrdinalIgnoreCase)
                                         && !string.Equals(a_pair.Key, "action", StringComparison.OrdinalIgnoreCase)
                                         && !string.Equals(a_pair.Key, "area", StringComparison.OrdinalIgnoreCase))
        .Select(a_pair => Uri.EscapeDataString(a_pair.Key) + "=" + Uri.EscapeDataString(Convert.ToString(a_pair.Value)))
        .ToList();
      if (query.Count > 0)
        path.Append('?').Append(string.Join("&", query));

      var data = new VirtualPathData(this, path.ToString());
      AddDataTokens(data.DataTokens);
      return data;
    }

    private bool RefersToThis(string a_controller) =>
      a_controller.StartsWith("~~", StringComparison.Ordinal)
        ? string.Equals(a_controller.Substring(2), RouteKey, StringComparison.OrdinalIgnoreCase)
        : string.Equals(a_controller, ControllerName, StringComparison.OrdinalIgnoreCase);

    private void AddDataTokens(RouteValueDictionary a_dataTokens) {
      a_dataTokens["Namespaces"] = new[] { ControllerType.Namespace };
      a_dataTokens["UseNamespaceFallback"] = false;
      a_dataTokens[ROUTE_KEY_TOKEN] = RouteKey;
      a_dataTokens[VIEWS_LOCATION_TOKEN] = ViewsLocation;
    }

    /// <summary>
    /// The public instance methods declared by the controller and its base classes below Controller, by action name.
    /// </summary>
    private static IEnumerable<string> GetActionNames(Type a_controllerType) =>
      GetActionMethods(a_controllerType)
        .Select(a_method => a_method.GetCustomAttribute<ActionNameAttribute>()?.Name ?? a_method.Name)
        .Distinct(StringComparer.OrdinalIgnoreCase);

    private static IEnumerable<MethodInfo> GetActionMethods(Type a_controllerType) =>
      a_controllerType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
        .Where(a_method => !a_method.IsSpecialName
                           && typeof(Controller).IsAssignableFrom(a_method.DeclaringType)
                           && a_method.DeclaringType != typeof(Controller)
                           && !a_method.IsDefined(typeof(NonActionAttribute), true)
                           && !a_method.ContainsGenericParameters);

    private static string GetDefaultAction(Type a_controllerType) {
      var methods = GetActionMethods(a_controllerType).ToList();
      var marked = methods.FirstOrDefault(a_method => a_method.IsDefined(typeof(DefaultActionAttribute), true));
      if (marked != null)
        return marked.GetCustomAttribute<ActionNameAttribute>()?.Name ?? marked.Name;
      return methods.Any(a_method => a_method.Name == "Index") ? "Index" : null;
    }
  }
}
