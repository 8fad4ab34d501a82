using RentaRel.BusinessPlatform.Web.Workflow;
using RentaRel.BusinessPlatform.Workflow.Navigation;

namespace RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls
{
    /// <summary>
    /// The documents-page control showing a workflow instance, on the form of its current state.
    /// </summary>
    public interface IWorkflowNavigationControl : IBaseNavigationControl<WorkflowNavigationData, WorkflowViewer>
    {
        /// <summary>
        /// Shows the instance in its new state (after a user action named by the action text).
        /// </summary>
        void SwitchForm(SlimStateRepresentation a_newState, string actionText = null);
    }
}
