// Stand-in for Topshelf's ServiceConfigurator<T>: how the hosted service is made, started and
// stopped.
using System;
using Topshelf.Runtime;

namespace Topshelf.ServiceConfigurators {
  /// <summary>
  /// What a host does with its service, whatever its type.
  /// </summary>
  internal interface IServiceDriver {
    void Construct(HostSettings a_settings);
    void BeforeStart(HostStartContext a_context);
    bool Start(HostControl a_control);
    void BeforeStop(HostStopContext a_context);
    void Stop(HostControl a_control);
  }

  /// <summary>
  /// Configures the service of type <typeparamref name="T"/>.
  /// </summary>
  public sealed class ServiceConfigurator<T> : IServiceDriver where T : class {
    #region Fields

    private Func<HostSettings, T> m_factory;
    private Action<HostStartContext> m_beforeStart;
    private Action<HostStopContext> m_beforeStop;
    private Func<T, HostControl, bool> m_start;
    private Action<T> m_stop;
    private T m_service;

    #endregion // Fields

    #region Public Methods

    public void ConstructUsing(Func<T> a_factory) {
      m_factory = a_settings => a_factory();
    }

    public void ConstructUsing(Func<HostSettings, T> a_factory) {
      m_factory = a_factory;
    }

    public void BeforeStartingService(Action<HostStartContext> a_callback) {
      m_beforeStart += a_callback;
    }

    public void BeforeStoppingService(Action<HostStopContext> a_callback) {
      m_beforeStop += a_callback;
    }

    public void WhenStarted(Action<T> a_start) {
      m_start = (a_service, a_control) => { a_start(a_service); return true; };
    }

    public void WhenStarted(Func<T, HostControl, bool> a_start) {
      m_start = a_start;
    }

    public void WhenStopped(Action<T> a_stop) {
      m_stop = a_stop;
    }

    #endregion // Public Methods

    #region IServiceDriver Members

    void IServiceDriver.Construct(HostSettings a_settings) {
      if (m_factory == null)
        throw new InvalidOperationException("The service factory was not set (ConstructUsing).");
      m_service = m_factory(a_settings);
    }

    void IServiceDriver.BeforeStart(HostStartContext a_context) {
      m_beforeStart?.Invoke(a_context);
    }

    bool IServiceDriver.Start(HostControl a_control) {
      return m_start == null || m_start(m_service, a_control);
    }

    void IServiceDriver.BeforeStop(HostStopContext a_context) {
      m_beforeStop?.Invoke(a_context);
    }

    /// <summary>
    /// The control argument is ignored and the stop callback returns nothing, so a stop cannot be
    /// reported as failed; real Topshelf also accepts a WhenStopped callback that takes the
    /// HostControl and returns whether the service stopped, which this stub lacks.
    /// </summary>
    void IServiceDriver.Stop(HostControl a_control) {
      m_stop?.Invoke(m_service);
    }

    #endregion // IServiceDriver Members
  }
}
