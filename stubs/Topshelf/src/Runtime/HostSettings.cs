// Stand-in for Topshelf's HostSettings, InstallHostSettings and Credentials: the service's names
// and install options as configured.
namespace Topshelf.Runtime {
  /// <summary>
  /// Names of the hosted service.
  /// </summary>
  public interface HostSettings {
    string Name { get; }
    string DisplayName { get; }
    string Description { get; }
    string InstanceName { get; }
  }

  /// <summary>
  /// Settings an install was made with.
  /// </summary>
  public interface InstallHostSettings : HostSettings {
    Credentials Credentials { get; }
    HostStartMode StartMode { get; }
  }

  /// <summary>
  /// The account the service runs under.
  /// </summary>
  public class Credentials {
    public Credentials(HostAccount a_account) {
      Account = a_account;
    }

    public HostAccount Account { get; private set; }
  }

  /// <summary>
  /// How the installed service is started.
  /// </summary>
  public enum HostStartMode {
    Automatic,
    Manual,
    Disabled,
  }

  /// <summary>
  /// The built-in account a service runs under.
  /// </summary>
  public enum HostAccount {
    LocalService,
    NetworkService,
    LocalSystem,
  }
}
