// Stand-in for Topshelf's Host: a configured host that runs one command.
namespace Topshelf {
  /// <summary>
  /// A host built by <see cref="HostFactory"/>.
  /// </summary>
  public interface Host {
    /// <summary>
    /// Runs the host's command and returns its exit code.
    /// </summary>
    TopshelfExitCode Run();
  }
}
