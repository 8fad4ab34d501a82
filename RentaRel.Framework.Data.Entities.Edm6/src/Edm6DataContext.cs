/*
 * Wraps an Entity Framework 6 DbContext as a data context whose transactions are database
 * transactions of that DbContext. Only a BeginTransaction made while none is active opens a real
 * transaction, which the context remembers. Nested calls and ContinueTransaction get an empty
 * holder whose Commit, Rollback and Dispose do nothing, so only the outermost holder commits.
 * Committing the real transaction raises TransactionComplete. Disposing the context rolls back an
 * unfinished transaction before it disposes the DbContext.
 */
using System;
using System.Data;
using System.Data.Entity;
using RentaRel.Framework.SystemInterfaces;

namespace RentaRel.Framework.Data.Entities.Edm6
{
  /// <summary>
  /// A data context over an Entity Framework 6 DbContext: its connection and transactions are the DbContext's.
  /// </summary>
  public class Edm6DataContext : IDataContext
  {
    private Edm6Transaction m_transaction;

    public Edm6DataContext(string a_name, DbContext a_dbContext)
    {
      Name = a_name;
      DbContext = a_dbContext ?? throw new ArgumentNullException(nameof(a_dbContext));
    }

    public string Name { get; }

    public event EventHandler<TransactionEventArgs> TransactionComplete;

    /// <summary>
    /// Gets the DbContext of this data context.
    /// </summary>
    public DbContext DbContext { get; }

    /// <summary>
    /// A committed or rolled-back transaction counts as none, so the next BeginTransaction opens a
    /// fresh one.
    /// </summary>
    public ITransaction ActiveTransaction => m_transaction != null && !m_transaction.IsFinished ? m_transaction : null;

    public ITransaction BeginTransaction()
    {
      if (ActiveTransaction != null)
        return new Edm6Transaction(null);
      m_transaction = new Edm6Transaction(DbContext.Database.BeginTransaction(), this);
      return m_transaction;
    }

    public ITransaction ContinueTransaction() => new Edm6Transaction(null);

    public IDbConnection GetConnection()
    {
      var connection = DbContext.Database.Connection;
      // The caller gets the connection the DbContext itself uses, opened here if it was not
      // already open.
      if (connection.State != ConnectionState.Open)
        connection.Open();
      return connection;
    }

    public void Dispose()
    {
      m_transaction?.Dispose();
      DbContext.Dispose();
    }

    /// <summary>
    /// A transaction of the DbContext, or (without one) a holder that joined another's transaction and does nothing.
    /// </summary>
    private sealed class Edm6Transaction : ITransaction
    {
      private readonly DbContextTransaction m_transaction;
      private readonly Edm6DataContext m_context;

      public Edm6Transaction(DbContextTransaction a_transaction, Edm6DataContext a_context = null)
      {
        m_transaction = a_transaction;
        m_context = a_context;
      }

      public bool IsFinished { get; private set; }

      public void Commit()
      {
        if (m_transaction == null || IsFinished)
          return;
        m_transaction.Commit();
        IsFinished = true;
        // Raised only after a real commit; a rollback raises nothing.
        m_context.TransactionComplete?.Invoke(m_context, new TransactionEventArgs());
      }

      public void Rollback()
      {
        if (m_transaction == null || IsFinished)
          return;
        m_transaction.Rollback();
        IsFinished = true;
      }

      public void Dispose()
      {
        // An unfinished real transaction is rolled back before it is disposed.
        if (m_transaction == null || IsFinished)
          return;
        Rollback();
        m_transaction.Dispose();
      }
    }
  }
}
