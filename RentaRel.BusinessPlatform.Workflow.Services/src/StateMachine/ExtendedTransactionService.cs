using System;
using RentaRel.Framework.Data;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Impl.Transactions;

namespace RentaRel.BusinessPlatform.Workflow.Services.StateMachine
{
    /// <summary>
    /// Extends the state machine transaction service to use the current data context.
    /// </summary>
    internal class ExtendedTransactionService : TransactionService
    {
        /// <summary>
        /// Transactions run on the ambient data context, so the persistence work shares it with the
        /// business data changes.
        /// </summary>
        protected override IDataContext TransactionDataContext
        {
            get { return DataContext.Current(); }
        }

        public ExtendedTransactionService(IWorkflow a_workflow, Guid a_instanceId)
            : base(a_workflow, a_instanceId)
        {
        }
    }
}
