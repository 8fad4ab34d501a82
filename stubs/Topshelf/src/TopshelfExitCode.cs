// Stand-in for Topshelf's TopshelfExitCode: the process exit codes a host run returns.
namespace Topshelf {
  /// <summary>
  /// Exit code of a host run.
  /// </summary>
  public enum TopshelfExitCode {
    Ok = 0,
    AbnormalExit = 1,
    StartServiceFailed = 2,
    StopServiceFailed = 3,
  }
}
