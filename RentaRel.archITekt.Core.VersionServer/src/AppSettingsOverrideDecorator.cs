using RentaRel.VersionServer.Integration;

namespace RentaRel.archITekt.Core.VersionServer {
  /// <summary>
  /// A version server context manager over <typeparamref name="T"/> whose context the application settings
  /// can override. It gives the decorated manager's context: no setting for the override is known.
  /// </summary>
  public class AppSettingsOverrideDecorator<T> : IVersionServerContextManager where T : IVersionServerContextManager {
    private readonly T m_decorated;

    /// <summary>
    /// Initializes a new instance of the <see cref="AppSettingsOverrideDecorator{T}"/> class over a context manager.
    /// </summary>
    public AppSettingsOverrideDecorator(T a_decorated) {
      m_decorated = a_decorated;
    }

    /// <inheritdoc />
    public VersionServerContext GetCurrent() {
      return m_decorated.GetCurrent();
    }
  }
}
