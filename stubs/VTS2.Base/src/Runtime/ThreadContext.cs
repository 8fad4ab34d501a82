// Stands in for VTS2.Base.Runtime, the per-thread context VTS2 runtime services are taken from.
using System;

namespace VTS2.Base.Runtime {
  /// <summary>
  /// The services of one processing thread.
  /// </summary>
  public interface IThreadContext : IServiceProvider {
  }

  /// <summary>
  /// A thread context that offers no services.
  /// </summary>
  public sealed class DummyThreadContext : IThreadContext {
    /// <summary>
    /// The shared instance.
    /// </summary>
    public static readonly DummyThreadContext Instance = new DummyThreadContext();

    private DummyThreadContext() {
    }

    public object GetService(Type a_serviceType) => null;
  }
}
