/*
 * Exposes the texts of the site's actions, lists and workflows as static properties of
 * Localization. They come from a resource base of their own, created on demand by
 * WebResourceManager. Each read looks the text up again in the shared Culture, so the texts follow
 * any change to it at once. Only these properties use that manager; the other partial parts read
 * the main base or the Forms base.
 */
namespace RentaRel.BusinessPlatform.Application.Contracts {
  public partial class Localization {
    /// <summary>
    /// Stays null until WebResourceManager first runs. The ?? assignment then stores the manager,
    /// and later reads reuse it.
    /// </summary>
    private static global::System.Resources.ResourceManager sm_web;

    /// <summary>
    ///   Menedżer zasobów tekstów akcji, list i procesów witryny (Localization.Web.resx).
    /// </summary>
    private static global::System.Resources.ResourceManager WebResourceManager =>
      sm_web ?? (sm_web = new global::System.Resources.ResourceManager("RentaRel.BusinessPlatform.Application.Contracts.Localization.Web", typeof(Localization).Assembly));

    /// <summary>
    /// Each key is a string literal equal to the property name. Renaming a property leaves its key
    /// unchanged, while a key missing from the Web base makes the property return null.
    /// </summary>
    public static string CurrentActivityPerformerIsNotSpecified => WebResourceManager.GetString("CurrentActivityPerformerIsNotSpecified", Culture);

    public static string NoActivatedWorkflowForGivenData => WebResourceManager.GetString("NoActivatedWorkflowForGivenData", Culture);

    public static string FailedToPerformTheFormIsNotOnTheWorkflow => WebResourceManager.GetString("FailedToPerformTheFormIsNotOnTheWorkflow", Culture);

    public static string CannotPerformActionWorkflowIsInAnotherState => WebResourceManager.GetString("CannotPerformActionWorkflowIsInAnotherState", Culture);

    public static string YouAreNotInWorkflowEditMode => WebResourceManager.GetString("YouAreNotInWorkflowEditMode", Culture);

    public static string FailedToPerformAction0 => WebResourceManager.GetString("FailedToPerformAction0", Culture);

    public static string UserIsNotAuthorizedToPerformTheCurrentAction => WebResourceManager.GetString("UserIsNotAuthorizedToPerformTheCurrentAction", Culture);

    public static string ElementHasNotBeenSaved => WebResourceManager.GetString("ElementHasNotBeenSaved", Culture);

    public static string ActionAttachingElementMayBeCalledOnListEmbeddedOnForm => WebResourceManager.GetString("ActionAttachingElementMayBeCalledOnListEmbeddedOnForm", Culture);

    public static string ActionDetachingElementMayBeCalledOnListEmbeddedOnForm => WebResourceManager.GetString("ActionDetachingElementMayBeCalledOnListEmbeddedOnForm", Culture);

    public static string PleaseSelectANode => WebResourceManager.GetString("PleaseSelectANode", Culture);

    public static string PleaseSelectARow => WebResourceManager.GetString("PleaseSelectARow", Culture);

    public static string OperationCannotBePerformedOnMoreThanOneElement => WebResourceManager.GetString("OperationCannotBePerformedOnMoreThanOneElement", Culture);

    public static string YouMustChooseOneElement => WebResourceManager.GetString("YouMustChooseOneElement", Culture);

    public static string DataHasBeenSuccessfullySaved => WebResourceManager.GetString("DataHasBeenSuccessfullySaved", Culture);

    public static string WorkflowHasBeenStopped => WebResourceManager.GetString("WorkflowHasBeenStopped", Culture);

    public static string WorkflowHasBeenAborted => WebResourceManager.GetString("WorkflowHasBeenAborted", Culture);

    public static string WorkflowHasBeenCancelledDueToError => WebResourceManager.GetString("WorkflowHasBeenCancelledDueToError", Culture);

    /// <summary>
    /// This key is written out in full, both as the property name and in the lookup, so the Web
    /// resource base needs an entry with exactly this name.
    /// </summary>
    public static string WorkflowExecutionHasCompletedWithExceptionWorkflowHandlingTheExceptionHasStarted => WebResourceManager.GetString("WorkflowExecutionHasCompletedWithExceptionWorkflowHandlingTheExceptionHasStarted", Culture);

    public static string WorkflowExecutionHasCompleted => WebResourceManager.GetString("WorkflowExecutionHasCompleted", Culture);

    public static string WorkflowView => WebResourceManager.GetString("WorkflowView", Culture);

  }
}
