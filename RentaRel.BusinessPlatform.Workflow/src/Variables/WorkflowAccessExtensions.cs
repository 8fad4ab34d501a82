using RentaRel.WorkflowStateMachine.Runtime.Variables;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;

namespace RentaRel.BusinessPlatform.Workflow.Variables
{
  /// <summary>
  /// The variables every business platform workflow has, and reading them.
  /// </summary>
  public static class WorkflowAccessExtensions
  {
    /// <summary>
    /// The keys of the platform's own variables.
    /// </summary>
    public static class Keys
    {
      /// <summary>The data element the instance works on.</summary>
      public static readonly FullKey PrimaryDataElement = new FullKey(Access.Variable, "PrimaryDataElement");

      /// <summary>The user the instance waits for.</summary>
      public static readonly FullKey UserId = new FullKey(Access.Variable, "UserId");

      /// <summary>The form shown for the current state.</summary>
      public static readonly FullKey CurrentPreviewForm = new FullKey(Access.Variable, "CurrentPreviewForm");

      /// <summary>The form shown while the instance runs on.</summary>
      public static readonly FullKey DefaultPreviewForm = new FullKey(Access.Variable, "DefaultPreviewForm");

      /// <summary>The scope of the sub-process the instance is in, qualifying its element keys.</summary>
      public static readonly FullKey CurrentScope = new FullKey(Access.Variable, "CurrentScope");

      /// <summary>When the current state's timer expires.</summary>
      public static readonly FullKey NextTimer = new FullKey(Access.Variable, "NextTimer");
    }

    /// <summary>
    /// Gets the user the instance waits for; <see langword="null"/> when none.
    /// </summary>
    public static string GetUserId(this VariablesCollection a_variables)
    {
      object value;
      return a_variables.TryGetValue(Keys.UserId, out value) ? value?.ToString() : null;
    }

    /// <summary>
    /// Gets the form shown while the instance runs on; <see langword="null"/> when none.
    /// </summary>
    public static RentaRel.VersionServer.VersionId GetDefaultPreviewForm(this VariablesCollection a_variables)
    {
      object value;
      return a_variables.TryGetValue(Keys.DefaultPreviewForm, out value) ? value as RentaRel.VersionServer.VersionId : null;
    }
  }
}
