using System;
using System.Collections;
using System.Data;
using NHibernate;
using NHibernate.Criterion;
using RentaRel.Framework.SystemInterfaces;

namespace RentaRel.Framework.Data.Entities.NHibernate5
{
  /// <summary>
  /// A data context over one NHibernate session. New entities are written by Save (identity keys), removed ones at
  /// once (the session is flushed), changes to loaded entities on <see cref="SubmitChanges"/> or on commit; without a
  /// transaction each write commits on its own.
  /// </summary>
  public class NHibernateDataContext : IEntityDataContext
  {
    private readonly string m_name;
    private readonly ISession m_session;
    private Transaction m_transaction;
    private int m_inserting;

    public NHibernateDataContext(string a_name, ISession a_session)
    {
      m_name = a_name;
      m_session = a_session;
    }

    #region Properties

    public string Name => m_name;

    /// <summary>
    /// Gets the NHibernate session of the context.
    /// </summary>
    public ISession Session => m_session;

    public ITransaction ActiveTransaction => m_transaction;

    public event EventHandler<TransactionEventArgs> TransactionComplete;

    #endregion

    #region Transactions

    public ITransaction BeginTransaction()
    {
      if (m_transaction != null)
        return new JoinedTransaction(m_transaction);

      m_transaction = new Transaction(this, m_session.BeginTransaction());
      return m_transaction;
    }

    public ITransaction ContinueTransaction()
    {
      return BeginTransaction();
    }

    #endregion

    #region Entities

    public object GetById(Type a_type, object a_id)
    {
      return m_session.Get(a_type, a_id);
    }

    public IList GetByIds(Type a_type, IEnumerable a_ids)
    {
      var ids = new ArrayList();
      foreach (var id in a_ids)
        ids.Add(id);

      if (ids.Count == 0)
        return new ArrayList();

      return m_session.CreateCriteria(a_type).Add(Restrictions.In("Id", ids)).List();
    }

    public void Insert(object a_entity)
    {
      // A listener writing while an insert of this context is under way (the history of an entity whose insert was
      // queued, run by the identity insert that followed it) writes through a session on the same connection and
      // transaction: a Save here would run the insert queue it is called from once more.
      if (m_inserting > 0)
      {
        using (var session = m_session.SessionWithOptions().Connection().OpenSession())
        {
          session.Save(a_entity);
          session.Flush();
        }
        return;
      }

      // Identity keys make NHibernate write the row within Save; flushing here would also write an entity whose own
      // insert is still under way when this runs from an event listener.
      m_inserting++;
      try
      {
        m_session.Save(a_entity);
      }
      finally
      {
        m_inserting--;
      }
    }

    public void Delete(object a_entity)
    {
      m_session.Delete(a_entity);
      FlushUnlessFlushing();
    }

    public void SubmitChanges()
    {
      m_session.Flush();
    }

    /// <summary>
    /// Flushes the session, except within a flush already going on (a write made by an event listener), which
    /// carries the write with it.
    /// </summary>
    private void FlushUnlessFlushing()
    {
      if (!m_session.GetSessionImplementation().PersistenceContext.Flushing)
        m_session.Flush();
    }

    #endregion

    public IDbConnection GetConnection()
    {
      return m_session.Connection;
    }

    public void Dispose()
    {
      m_transaction?.Dispose();
      m_session.Dispose();
    }

    /// <summary>
    /// The transaction the context began.
    /// </summary>
    private sealed class Transaction : ITransaction
    {
      private readonly NHibernateDataContext m_context;
      private readonly NHibernate.ITransaction m_transaction;

      public Transaction(NHibernateDataContext a_context, NHibernate.ITransaction a_transaction)
      {
        m_context = a_context;
        m_transaction = a_transaction;
      }

      public void Commit()
      {
        try
        {
          m_transaction.Commit();
        }
        finally
        {
          End();
        }
        m_context.TransactionComplete?.Invoke(m_context, new TransactionEventArgs());
      }

      public void Rollback()
      {
        try
        {
          if (m_transaction.IsActive)
            m_transaction.Rollback();
        }
        finally
        {
          End();
        }
      }

      public void Dispose()
      {
        if (m_context.m_transaction == this)
          Rollback();
      }

      private void End()
      {
        if (m_context.m_transaction == this)
          m_context.m_transaction = null;
        m_transaction.Dispose();
      }
    }

    /// <summary>
    /// A holder that joined the transaction in progress: the owner commits; a rollback ends the owner's transaction.
    /// </summary>
    private sealed class JoinedTransaction : ITransaction
    {
      private readonly Transaction m_owner;

      public JoinedTransaction(Transaction a_owner)
      {
        m_owner = a_owner;
      }

      public void Commit()
      {
      }

      public void Rollback()
      {
        m_owner.Rollback();
      }

      public void Dispose()
      {
      }
    }
  }
}
