// Stand-in for Topshelf's HostFactory: builds the host for the command line the process was
// started with. No arguments runs the service in the console; 'install' and 'uninstall' only call
// the after-install/after-uninstall callbacks, as there is no Windows service manager here.
using System;
using System.Linq;
using Topshelf.HostConfigurators;
using Topshelf.Hosts;

namespace Topshelf {
  /// <summary>
  /// Builds a <see cref="Host"/> from a configuration callback.
  /// </summary>
  public static class HostFactory {
    /// <summary>
    /// Configures a host and picks it by the process's command line.
    /// </summary>
    /// <param name="a_configure">Configures the service and its names.</param>
    /// <returns>The host to run.</returns>
    public static Host New(Action<HostConfigurator> a_configure) {
      var configurator = new HostConfigurator();
      a_configure(configurator);
      if (configurator.m_service == null)
        throw new InvalidOperationException("No service was configured (HostConfigurator.Service).");

      var args = Environment.GetCommandLineArgs().Skip(1).ToArray();
      string command = args.Length == 0 ? String.Empty : args[0].ToLowerInvariant();
      switch (command) {
        case "":
          return new ConsoleRunHost(configurator);
        case "install":
          return new InstallHost(configurator, true);
        case "uninstall":
          return new InstallHost(configurator, false);
        default:
          return new UsageHost(configurator, String.Join(" ", args));
      }
    }

    /// <summary>
    /// Tells what can be run when the command line is not understood.
    /// </summary>
    private sealed class UsageHost : Host {
      private readonly HostConfigurator m_settings;
      private readonly string m_commandLine;

      public UsageHost(HostConfigurator a_settings, string a_commandLine) {
        m_settings = a_settings;
        m_commandLine = a_commandLine;
      }

      public TopshelfExitCode Run() {
        Console.Error.WriteLine("Unknown command line '{0}'. Usage: {1} [install|uninstall]; no argument runs the service in the console.",
          m_commandLine, m_settings.Name);
        return TopshelfExitCode.AbnormalExit;
      }
    }
  }
}
