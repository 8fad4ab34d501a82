using System;

namespace RentaRel.Framework.Data
{
  /// <summary>
  /// A transaction of a data context. Disposing it without <see cref="Commit"/> rolls back a transaction
  /// the holder began; a holder that joined another's transaction leaves the decision to its owner.
  /// </summary>
  public interface ITransaction : IDisposable
  {
    /// <summary>
    /// Commits the transaction (nothing for a holder that joined another's transaction).
    /// </summary>
    void Commit();

    /// <summary>
    /// Rolls the transaction back.
    /// </summary>
    void Rollback();
  }
}
