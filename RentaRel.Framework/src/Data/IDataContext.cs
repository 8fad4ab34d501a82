using System;
using System.Data;
using RentaRel.Framework.SystemInterfaces;

namespace RentaRel.Framework.Data
{
  /// <summary>
  /// A unit of work on one database: its connection and its transaction. Data contexts are handed out by
  /// <see cref="DataContext.Current"/> within a scope (see <see cref="SimpleDataContextManager"/>) and closed with it.
  /// </summary>
  public interface IDataContext : IDisposable
  {
    #region Properties

    /// <summary>
    /// Gets the name under which the context was created.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the transaction in progress, or <see langword="null"/>.
    /// </summary>
    ITransaction ActiveTransaction { get; }

    #endregion

    #region Transactions

    /// <summary>
    /// Begins a transaction. When one is already in progress, the returned holder joins it.
    /// </summary>
    ITransaction BeginTransaction();

    /// <summary>
    /// Joins the transaction in progress, or begins one when there is none.
    /// </summary>
    ITransaction ContinueTransaction();

    /// <summary>
    /// Raised after a transaction of the context was committed.
    /// </summary>
    event EventHandler<TransactionEventArgs> TransactionComplete;

    #endregion

    /// <summary>
    /// Gets the open connection of the context; commands on it take part in <see cref="ActiveTransaction"/>
    /// only when enlisted by the caller.
    /// </summary>
    IDbConnection GetConnection();
  }
}
