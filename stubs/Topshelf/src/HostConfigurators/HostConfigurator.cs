// Stand-in for Topshelf's HostConfigurator: collects the service's names, install callbacks and
// the service itself before the host is built.
using System;
using System.Collections.Generic;
using Topshelf.Runtime;
using Topshelf.ServiceConfigurators;

namespace Topshelf.HostConfigurators {
  /// <summary>
  /// Configures the host in <see cref="HostFactory.New"/>.
  /// </summary>
  public sealed class HostConfigurator : InstallHostSettings {
    #region Fields

    internal Action<InstallHostSettings> m_afterInstall;
    internal Action m_afterUninstall;
    internal IServiceDriver m_service;
    internal readonly List<string> m_dependencies = new List<string>();

    #endregion // Fields

    #region Settings

    public string Name { get; private set; }
    public string DisplayName { get; private set; }
    public string Description { get; private set; }
    public string InstanceName { get; private set; }
    /// <summary>
    /// The service's account; like the Windows service manager, LocalSystem unless set otherwise.
    /// </summary>
    public Credentials Credentials { get; private set; } = new Credentials(HostAccount.LocalSystem);
    public HostStartMode StartMode { get; private set; } = HostStartMode.Automatic;

    #endregion // Settings

    #region Public Methods

    public void SetServiceName(string a_name) {
      Name = a_name;
    }

    public void SetDisplayName(string a_displayName) {
      DisplayName = a_displayName;
    }

    public void SetDescription(string a_description) {
      Description = a_description;
    }

    /// <summary>
    /// The service starts after the Event Log service.
    /// </summary>
    public void DependsOnEventLog() {
      m_dependencies.Add("Eventlog");
    }

    public void RunAsLocalSystem() {
      Credentials = new Credentials(HostAccount.LocalSystem);
    }

    public void AfterInstall(Action<InstallHostSettings> a_callback) {
      m_afterInstall += a_callback;
    }

    public void AfterUninstall(Action a_callback) {
      m_afterUninstall += a_callback;
    }

    /// <summary>
    /// Sets the hosted service of type <typeparamref name="T"/>.
    /// </summary>
    public void Service<T>(Action<ServiceConfigurator<T>> a_configure) where T : class {
      var configurator = new ServiceConfigurator<T>();
      a_configure(configurator);
      m_service = configurator;
    }

    #endregion // Public Methods
  }
}
