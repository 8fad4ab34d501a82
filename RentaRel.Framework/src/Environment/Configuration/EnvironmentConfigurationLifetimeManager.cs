namespace RentaRel.Framework.Environment.Configuration {
using System;

/// <summary>
/// This class should retain a single instance of a
/// <see cref="EnvironmentConfigurator"/>
/// class.
/// </summary>
public sealed class EnvironmentConfigurationLifetimeManager {

    #region intance

    private static readonly EnvironmentConfigurationLifetimeManager
        Sm_instance = new EnvironmentConfigurationLifetimeManager();

    /// <summary>
    /// Gets a singleton instance of the
    /// <see cref="EnvironmentConfigurationLifetimeManager"/> class.
    /// </summary>
    public static EnvironmentConfigurationLifetimeManager Instance {
        get { return Sm_instance; }
    }

    private EnvironmentConfigurationLifetimeManager() { }

    #endregion instance

    private bool m_isInitialized;
    private EnvironmentConfigurator m_configurator;

    /// <summary>
    /// Initializes/configures this library.
    /// </summary>
    /// <remarks>This should be called once at library
    /// initialization.</remarks>
    public void Initialize() {
        // The unlocked fast path can race: two threads may both pass this check before either sets
        // the flag.
        if (m_isInitialized) {
            return;
        }

        // Instance is the singleton, so this lock is shared with Teardown.
        lock (Instance) {
            m_isInitialized = true;
            m_configurator = new EnvironmentConfigurator();
        }
    }

    /// <summary>
    /// Tears down this library.
    /// </summary>
    public void Teardown() {
        lock (Instance) {
            if (m_isInitialized) {
                // Disposing the configurator stops only its recheck timer. Event subscriptions
                // made in its constructor stay attached.
                m_configurator.Dispose();
                m_configurator = null;
                m_isInitialized = false;
            }
        }
    }
}

}
