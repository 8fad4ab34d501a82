using RentaRel.VersionServer.Integration;

namespace RentaRel.archITekt.Core.VersionServer {
  /// <summary>
  /// A version server context manager over <typeparamref name="T"/> whose context the application settings
  /// can override. No member of it is called yet.
  /// </summary>
  public class AppSettingsOverrideDecorator<T> : IVersionServerContextManager where T : IVersionServerContextManager {
    private readonly T m_decorated;

    /// <summary>
    /// Initializes a new instance of the <see cref="AppSettingsOverrideDecorator{T}"/> class over a context manager.
    /// </summary>
    public AppSettingsOverrideDecorator(T a_decorated) {
      m_decorated = a_decorated;
    }
  }
}
