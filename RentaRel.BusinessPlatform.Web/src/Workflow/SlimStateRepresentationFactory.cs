/*
 * Reduces a workflow state to a slim representation. It copies the operation, worker stamp,
 * status, user and default preview form, then adds a preview form and a primary data element id
 * read from the state's data. A null state yields an UnknownStateRepresentation rather than an
 * exception.
 */
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.BusinessPlatform.Workflow.Variables;

namespace RentaRel.BusinessPlatform.Web.Workflow;

public static class SlimStateRepresentationFactory
{
    public static SlimStateRepresentation Create(IStateRepresentation a_state)
    {
        if (a_state == null)
            return new UnknownStateRepresentation();

        var variables = a_state.GetVariables();
        var result = new SlimStateRepresentation
        {
            CurrentOperation = a_state.CurrentOperation,
            CurrentWorkerStamp = a_state.CurrentWorkerStamp,
            CurrentStatus = a_state.CurrentStatus,
            UserId = variables.GetUserId(),
            DefaultPreviewForm = variables.GetDefaultPreviewForm()
        };

        // When NeedsMonitoring is true the default preview key is read, otherwise the current one;
        // if the key is missing, or its value is not a VersionId, PreviewForm stays null.
        var previewVariableName = result.NeedsMonitoring ? WorkflowAccessExtensions.Keys.DefaultPreviewForm : WorkflowAccessExtensions.Keys.CurrentPreviewForm;
        if (a_state.Data.TryGetValue(previewVariableName, out var preview))
            result.PreviewForm = preview as RentaRel.VersionServer.VersionId;

        //Element information
        var primaryDataElementIdentifier = WorkflowAccessExtensions.Keys.PrimaryDataElement;
        // When a current scope is present, the element key is qualified with that scope's name;
        // otherwise the unscoped key is looked up.
        if (a_state.Data.TryGetValue(WorkflowAccessExtensions.Keys.CurrentScope, out var scope))
            primaryDataElementIdentifier = FullKey.Create(scope as string, primaryDataElementIdentifier);

        // With no element entry under the chosen key, ElementId keeps its default.
        if (a_state.Data.TryGetValue(primaryDataElementIdentifier, out var primaryDataElement))
            result.ElementId = (primaryDataElement as DataElementInfo).Id;

        return result;
    }
}
