using System;
using System.Data;
using RentaRel.Framework.SystemInterfaces;

namespace RentaRel.Framework.Data.ADO
{
  /// <summary>
  /// A data context over an ADO.NET connection, opened on first use. A context made on another context's
  /// connection works within that context's transaction and leaves the connection to it.
  /// </summary>
  public class ADODataContext : IConnectionDataContext
  {
    private readonly Func<IDbConnection> m_connectionFactory;
    private readonly IConnectionDataContext m_owner;
    private IDbConnection m_connection;
    private AdoTransaction m_transaction;

    public ADODataContext(string a_name, Func<IDbConnection> a_connectionFactory)
    {
      Name = a_name;
      m_connectionFactory = a_connectionFactory;
    }

    public ADODataContext(string a_name, IConnectionDataContext a_owner)
    {
      Name = a_name;
      m_owner = a_owner;
    }

    public string Name { get; }

    public ITransaction ActiveTransaction => m_owner != null ? m_owner.ActiveTransaction : m_transaction;

    /// <summary>
    /// Raised after the context's transaction commits; a context on another's connection hands its handlers to
    /// that context, whose transaction it works in.
    /// </summary>
    public event EventHandler<TransactionEventArgs> TransactionComplete
    {
      add { if (m_owner != null) m_owner.TransactionComplete += value; else m_transactionComplete += value; }
      remove { if (m_owner != null) m_owner.TransactionComplete -= value; else m_transactionComplete -= value; }
    }

    private EventHandler<TransactionEventArgs> m_transactionComplete;

    public IDbTransaction Transaction => m_owner != null ? m_owner.Transaction : m_transaction?.DbTransaction;

    public IDbConnection GetConnection()
    {
      if (m_owner != null)
        return m_owner.GetConnection();

      if (m_connection == null)
      {
        m_connection = m_connectionFactory();
        m_connection.Open();
      }

      return m_connection;
    }

    /// <summary>
    /// Begins a transaction on the connection (one that ends the one still open is not begun twice).
    /// </summary>
    public ITransaction BeginTransaction()
    {
      if (m_owner != null)
        return m_owner.BeginTransaction();

      if (m_transaction == null)
        m_transaction = new AdoTransaction(GetConnection().BeginTransaction(), () => m_transaction = null,
          () => m_transactionComplete?.Invoke(this, new TransactionEventArgs()));
      return m_transaction;
    }

    /// <summary>
    /// Gives the open transaction, or begins one.
    /// </summary>
    public ITransaction ContinueTransaction()
    {
      return ActiveTransaction ?? BeginTransaction();
    }

    /// <summary>
    /// Rolls back a transaction not committed and closes the own connection.
    /// </summary>
    public void Dispose()
    {
      if (m_owner != null)
        return;

      m_transaction?.Rollback();
      m_connection?.Dispose();
      m_connection = null;
    }

    /// <summary>
    /// An ADO.NET transaction that ends (committed or rolled back) once.
    /// </summary>
    private sealed class AdoTransaction : ITransaction
    {
      private readonly Action m_ended;
      private readonly Action m_committed;

      public AdoTransaction(IDbTransaction a_transaction, Action a_ended, Action a_committed)
      {
        DbTransaction = a_transaction;
        m_ended = a_ended;
        m_committed = a_committed;
      }

      public IDbTransaction DbTransaction { get; }

      public void Commit()
      {
        DbTransaction.Commit();
        End();
        m_committed();
      }

      public void Rollback()
      {
        DbTransaction.Rollback();
        End();
      }

      public void Dispose()
      {
        End();
      }

      private void End()
      {
        DbTransaction.Dispose();
        m_ended();
      }
    }
  }
}
