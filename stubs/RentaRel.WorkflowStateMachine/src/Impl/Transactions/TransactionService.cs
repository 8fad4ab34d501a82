// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using RentaRel.Framework.Data;

namespace RentaRel.WorkflowStateMachine.Impl.Transactions
{
  /// <summary>
  /// Runs a step's writes in a transaction of a data context (by default the persistence context).
  /// </summary>
  public class TransactionService : ITransactionService
  {
    private ITransaction m_transaction;

    public TransactionService(IWorkflow a_workflow, Guid a_instanceId)
    {
    }

    /// <summary>
    /// Gets the context whose transaction the step runs in.
    /// </summary>
    protected virtual IDataContext TransactionDataContext => DataContext.Current("WORKFLOW_PERSISTENCE");

    public void Begin()
    {
      m_transaction = TransactionDataContext.BeginTransaction();
    }

    public void Commit()
    {
      m_transaction?.Commit();
      m_transaction = null;
    }

    public void Rollback()
    {
      m_transaction?.Rollback();
      m_transaction = null;
    }
  }
}
