// Stands in for VTS2.Base.Runtime, the per-thread context VTS2 runtime services are taken from.
using System;
using Vision.DataAccess;

namespace VTS2.Base.Runtime {
  /// <summary>
  /// The services of one processing thread.
  /// </summary>
  public interface IThreadContext : IServiceProvider {
  }

  /// <summary>
  /// A thread context that offers no services.
  /// </summary>
  /// <summary>
  /// Turns a data source name (and environment) into database client settings.
  /// </summary>
  public interface INameResolver {
    /// <summary>
    /// The settings of <paramref name="a_dataSourceName"/> in <paramref name="a_environment"/>; null when unknown.
    /// </summary>
    ClientParams GetClientParams(string a_dataSourceName, string a_environment);
  }

  /// <summary>
  /// A context that holds the record a VTS2 run reads and the errors it reports.
  /// </summary>
  public interface IDataAwareContext {
    Data.DataRecord InputRecord { get; set; }

    Data.ErrorDescrs Errors { get; }
  }

  public class DummyThreadContext : IThreadContext {
    /// <summary>
    /// The shared instance.
    /// </summary>
    public static readonly DummyThreadContext Instance = new DummyThreadContext();

    public DummyThreadContext() {
    }

    public virtual object GetService(Type a_serviceType) => null;
  }
}
