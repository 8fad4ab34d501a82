// Stand-in for MvcCodeRouting's settings (package MvcCodeRouting, not served): how the routes of a
// root controller and the controllers in its namespace are made.
using System;

namespace MvcCodeRouting {
  /// <summary>
  /// The kind of URL segment a formatter is asked about.
  /// </summary>
  public enum RouteSegmentType {
    /// <summary>A namespace segment between the root namespace and the controller.</summary>
    BaseRoute,
    /// <summary>The controller name.</summary>
    Controller,
    /// <summary>An action name.</summary>
    Action
  }

  /// <summary>
  /// A URL segment to format, as it is written in code.
  /// </summary>
  public class RouteFormatterArgs {
    public RouteFormatterArgs(string a_originalSegment, RouteSegmentType a_segmentType, Type a_controllerType) {
      OriginalSegment = a_originalSegment;
      SegmentType = a_segmentType;
      ControllerType = a_controllerType;
    }

    public string OriginalSegment { get; }
    public RouteSegmentType SegmentType { get; }
    public Type ControllerType { get; }
  }

  public class CodeRoutingSettings {
    /// <summary>
    /// Maps only the root controller, at the base URL, and none of the controllers in its namespace.
    /// </summary>
    public bool RootOnly { get; set; }

    /// <summary>
    /// Turns a segment as written in code into its URL form; null keeps it as written.
    /// </summary>
    public Func<RouteFormatterArgs, string> RouteFormatter { get; set; }
  }
}
