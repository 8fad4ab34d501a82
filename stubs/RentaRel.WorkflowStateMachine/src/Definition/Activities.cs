// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace RentaRel.WorkflowStateMachine.Definition
{
  /// <summary>
  /// A connection point of an activity, named after its activity and role.
  /// </summary>
  [Serializable]
  public class Port
  {
    public Port(Activity a_owner, string a_name)
    {
      Owner = a_owner;
      Name = a_name;
    }

    public Activity Owner { get; }

    public string Name { get; }

    public override string ToString() => Owner?.Name + "." + Name;
  }

  /// <summary>
  /// A connection of the definition's graph, from an output (or exception) port to an input port.
  /// </summary>
  [Serializable]
  public class Route
  {
    public Route(Port a_from, Port a_to)
    {
      From = a_from;
      To = a_to;
    }

    public Port From { get; set; }

    public Port To { get; set; }
  }

  /// <summary>
  /// A step of a definition's graph (an activity of the designer), with its ports and place on the diagram.
  /// </summary>
  [Serializable]
  public abstract class Activity
  {
    protected Activity()
    {
      InputPort = new Port(this, "In");
      OutputPort = new Port(this, "Out");
      ExceptionPort = new Port(this, "Exception");
    }

    public string Name { get; set; }

    public string DisplayName { get; set; }

    /// <summary>
    /// Gets or sets the activity that contains this one.
    /// </summary>
    public CompositeActivity Owner { get; set; }

    public Point Position { get; set; }

    public Size Size { get; set; }

    public Port InputPort { get; }

    public Port OutputPort { get; }

    public Port ExceptionPort { get; }

    /// <summary>
    /// Gets or sets the action the activity runs.
    /// </summary>
    public string ExecuteAction { get; set; }
  }

  /// <summary>
  /// An activity made of other activities connected by routes.
  /// </summary>
  [Serializable]
  public abstract class CompositeActivity : Activity
  {
    public List<Activity> Activities { get; } = new List<Activity>();

    public List<Route> Routes { get; } = new List<Route>();
  }

  /// <summary>
  /// Where a definition's graph begins.
  /// </summary>
  [Serializable]
  public class StartActivity : Activity
  {
  }

  /// <summary>
  /// Where a definition's graph ends.
  /// </summary>
  [Serializable]
  public class EndActivity : Activity
  {
  }

  /// <summary>
  /// The ports of activities.
  /// </summary>
  public static class ActivityExtensions
  {
    /// <summary>
    /// Gets the exception ports of an activity.
    /// </summary>
    public static IEnumerable<Port> ExceptionPorts(this Activity a_activity)
    {
      yield return a_activity.ExceptionPort;
    }
  }
}
