/*
 * Serializable request payload naming a workflow ticket and the code of the user action to apply
 * to it.
 */
using System;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Messages
{
    [Serializable]
    public class WorkflowUserActionRequestMessage
    {
        public Ticket Ticket
        {
            get;set;
        }

        public string ActionCode
        {
            get;set;
        }
    }
}
