/*
 * A web control that shows a workflow instance by hosting a FormViewer and choosing its form from
 * the workflow's slim state. DisplayElement and SwitchElement store the navigation data, build the
 * form navigation data from the state's preview form and element id, and pass it to the inner
 * viewer. At prerender, a SHOW_NEXT_FORM postback reloads the instance state and switches forms.
 * The control then shows a status message and registers hidden fields for client script, which is
 * started only when the state needs monitoring. State snapshots go through the inner viewer.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Web.UI;
using RentaRel.WorkflowStateMachine;
using RentaRel.Framework;
using RentaRel.Framework.UserMessages;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Web;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;

namespace RentaRel.BusinessPlatform.Web.Workflow;

public class WorkflowViewer : ElementViewerControl<WorkflowNavigationData, WorkflowState>
{
    /// <summary>
    /// Holds the navigation data set by the last display or switch; prerender reads it, so one of
    /// those calls must come first.
    /// </summary>
    WorkflowNavigationData m_myNavigationData;

    public override string Title
    {
        get
        {
            // Uses the inner form's title when it has one, otherwise the generic workflow title.
            if (!string.IsNullOrEmpty(InternalViewer.Title))
                return InternalViewer.Title;

            return Localization.WorkflowView;
        }
    }

    public FormViewer InternalViewer { get; } = new FormViewer();

    public override void AdjustState(WorkflowState a_state)
    {
        InternalViewer.AdjustState(a_state.FormState);
    }

    public override WorkflowState SnapshotState()
    {
        return new WorkflowState
        {
            FormState = InternalViewer.SnapshotState()
        };
    }

    public override void DisplayElement(WorkflowNavigationData navigationData)
    {
        HandleNavigationData(navigationData);

        //Just save the previous state.
        m_myNavigationData.PreviousWorkflowState = m_myNavigationData.WorkflowState;

        // Form information supplied by the caller is kept; it is built from the workflow state
        // only when missing.
        if (navigationData.CurrentFormInformation == null)
            SetActualForm(navigationData);

        InternalViewer.DisplayElement(navigationData.CurrentFormInformation);
    }

    public void SwitchElement(WorkflowNavigationData a_navigationData)
    {
        HandleNavigationData(a_navigationData);
        // Unlike DisplayElement, always rebuilds the form information from the state, replacing
        // whatever the caller passed.
        SetActualForm(a_navigationData);
        InternalViewer.SwitchElement(a_navigationData.CurrentFormInformation);
    }

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        // Adds the inner viewer during init so it joins the control tree before later page stages.
        Controls.Add(InternalViewer);
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        // A SHOW_NEXT_FORM postback argument fetches the instance's current state and replaces the
        // stored one; the previous state stays as DisplayElement set it.
        if (Page.Request.Form["__EVENTARGUMENT"] == "SHOW_NEXT_FORM")
        {
            var state = ObjectBuilder.GetInstance<IWorkflowInstanceInformation>().GetWorkflowState(m_myNavigationData.InstanceId);
            m_myNavigationData.WorkflowState = SlimStateRepresentationFactory.Create(state);
            SwitchElement(m_myNavigationData);
        }

        DisplayAdditionalMessage(m_myNavigationData.WorkflowState);

        RegisterFormRefreshIfProcessRunning();
    }

    private void RegisterFormRefreshIfProcessRunning()
    {
        ClientScriptProxy.Current.RegisterHiddenField(this, "workflowInstanceId", m_myNavigationData.InstanceId.ToString());
        ClientScriptProxy.Current.RegisterHiddenField(this, "userName", AppPage.UserInfo.ID.ToString());
        // A null previous or current state is sent as an empty string, and a null form id is sent
        // as an empty Guid.
        ClientScriptProxy.Current.RegisterHiddenField(this, "previousOperation", m_myNavigationData.PreviousWorkflowState != null ? m_myNavigationData.PreviousWorkflowState.CurrentOperation : string.Empty);
        ClientScriptProxy.Current.RegisterHiddenField(this, "previousWorkerStamp", m_myNavigationData.PreviousWorkflowState != null ? m_myNavigationData.PreviousWorkflowState.CurrentWorkerStamp : string.Empty);
        ClientScriptProxy.Current.RegisterHiddenField(this, "overviewFormId", m_myNavigationData.CurrentFormInformation.FormId != null ? (m_myNavigationData.CurrentFormInformation.FormId.Id.ToString()) : Guid.Empty.ToString());
        ClientScriptProxy.Current.RegisterHiddenField(this, "currentOperation", m_myNavigationData.WorkflowState != null ? m_myNavigationData.WorkflowState.CurrentOperation : string.Empty);
        ClientScriptProxy.Current.RegisterHiddenField(this, "currentWorkerStamp", m_myNavigationData.WorkflowState != null ? m_myNavigationData.WorkflowState.CurrentWorkerStamp : string.Empty);

        // The hidden fields are registered in every case; only states that need monitoring add the
        // script that starts the refresh check on page load.
        if (!m_myNavigationData.WorkflowState.NeedsMonitoring)
            return;

        Page.ClientScript.RegisterClientScriptBlock(GetType(), "script", "<script language=\"javascript\">$(document).ready(function(){StartCheckFormRefresh(true,false);});</script>");
    }

    private void HandleNavigationData(WorkflowNavigationData a_navigationData)
    {
        m_myNavigationData = a_navigationData;

        // Every navigation must carry a workflow state, because the displayed form is derived from
        // it.
        if (a_navigationData.WorkflowState == null)
            throw new ArgumentNullException("WorkflowState", "Nie podany stan procesu, na podstawie którego określamy formularz do wyświetlenia.");
    }

    private void DisplayAdditionalMessage(SlimStateRepresentation workflowState)
    {
        if (workflowState is UnknownStateRepresentation)
            return;

        var status = workflowState.CurrentStatus;
        // Statuses are compared as whole values: Finished|Stopped shows the stopped warning, and
        // any combination not listed here, other than Completed, shows no message.
        if (status == (ExecutionStatus.Finished | ExecutionStatus.Stopped))
            UserMessage.ShowWarning(Localization.WorkflowHasBeenStopped);
        else if (status == (ExecutionStatus.Finished | ExecutionStatus.Aborted))
            UserMessage.ShowWarning(Localization.WorkflowHasBeenAborted);
        else if (status == (ExecutionStatus.Finished | ExecutionStatus.WithException))
            UserMessage.ShowWarning(Localization.WorkflowHasBeenCancelledDueToError);
        else if (status == (ExecutionStatus.Finished | ExecutionStatus.WithExceptionHandled))
            UserMessage.ShowWarning(Localization.WorkflowExecutionHasCompletedWithExceptionWorkflowHandlingTheExceptionHasStarted);
        else if (status == ExecutionStatus.Completed)
            UserMessage.ShowInfo(Localization.WorkflowExecutionHasCompleted);
    }

    private void SetActualForm(WorkflowNavigationData a_workflowData)
    {
        // RefreshData follows AsynchronousInvoke, and the instance id reaches the form as the
        // CurrentWorkflowInstanceId input parameter.
        a_workflowData.CurrentFormInformation = new FormNavigationData
        {
            FormId = a_workflowData.WorkflowState.PreviewForm,
            ElementId = a_workflowData.WorkflowState.ElementId,
            RefreshData = a_workflowData.AsynchronousInvoke,
            Parameters = new Common.Navigation.Parameters.InputParameters
            (
                new System.Collections.Hashtable
                {
                    {"CurrentWorkflowInstanceId", a_workflowData.InstanceId}
                }
            )
        };
    }
}
