/*
 * Empty serializable base type that every instance operation message here derives from.
 */
using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages
{
    /// <summary>
    /// Has no members; derived messages add their own, such as TargetState.
    /// </summary>
    [Serializable]
    public class WorkflowInstanceOperationsMessageBase
    {
    }
}
