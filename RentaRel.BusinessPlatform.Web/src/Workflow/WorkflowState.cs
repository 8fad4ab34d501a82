/*
 * Serializable viewer state for a workflow element, holding only the state of the inner form
 * viewer.
 */
using System;
using RentaRel.WorkflowStateMachine.Analysis;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.Web.State;

namespace RentaRel.BusinessPlatform.Web.Workflow;

[Serializable]
public class WorkflowState : IElementState
{
    public FormState FormState { get; set; }
}
