// Stands in for RentaRel.VersionServer.Impl.Config.IDataContextConfiguration<T>, the set-up of the data
// contexts a database-kept version server works in (not returned by the stand-in, which keeps a folder).
namespace RentaRel.VersionServer.Impl.Config {
  /// <summary>
  /// Sets up further data contexts over a version server's storage.
  /// </summary>
  public interface IDataContextConfiguration<TConfiguration> {
    /// <summary>
    /// Starts the set-up of a data context managed by <typeparamref name="TManager"/>.
    /// </summary>
    IDataContextSetup Setup<TManager>();
  }

  /// <summary>
  /// The set-up of one data context.
  /// </summary>
  public interface IDataContextSetup {
    /// <summary>
    /// Caches read entities across contexts.
    /// </summary>
    IDataContextSetup Use2ndLevelCache();

    /// <summary>
    /// Clears the cache on changes announced by other processes.
    /// </summary>
    IDataContextSetup UseBroker();

    /// <summary>
    /// Registers the context, wrapped in its manager, as the context kind <paramref name="a_name"/>.
    /// </summary>
    void RegisterSimpleContextWrappedInstanceAs(string a_name);
  }
}
