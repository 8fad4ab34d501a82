using System;

namespace RentaRel.BusinessPlatform.DataModule.Context
{
  /// <summary>
  /// What the data module reads its data structures' tables with at run time; (re)initialized when the structures change.
  /// </summary>
  public interface IDbContextRuntimeProvider
  {
    /// <summary>
    /// Raised when the provider (re)initializes, before it serves the new structures.
    /// </summary>
    event EventHandler Initializing;

    void Initialize();
  }

  /// <summary>
  /// The data module's provider: the tables are read afresh on each access, so initializing only tells the listeners.
  /// </summary>
  public class DbContextRuntimeProvider : IDbContextRuntimeProvider
  {
    public event EventHandler Initializing;

    public void Initialize() => Initializing?.Invoke(this, EventArgs.Empty);
  }
}
