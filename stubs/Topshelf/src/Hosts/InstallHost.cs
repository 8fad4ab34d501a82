// Stand-in for Topshelf's install and uninstall hosts. There is no Windows service manager here,
// so nothing is registered: the host says so and calls the after-install or after-uninstall
// callbacks.
using System;
using Topshelf.HostConfigurators;

namespace Topshelf.Hosts {
  /// <summary>
  /// Runs the 'install' or 'uninstall' command.
  /// </summary>
  public sealed class InstallHost : Host {
    private readonly HostConfigurator m_settings;
    private readonly bool m_install;

    internal InstallHost(HostConfigurator a_settings, bool a_install) {
      m_settings = a_settings;
      m_install = a_install;
    }

    public TopshelfExitCode Run() {
      Console.WriteLine("No Windows service manager here: service '{0}' is not {1} one.", m_settings.Name,
        m_install ? "registered with" : "removed from");
      if (m_install)
        m_settings.m_afterInstall?.Invoke(m_settings);
      else
        m_settings.m_afterUninstall?.Invoke();
      return TopshelfExitCode.Ok;
    }
  }
}
