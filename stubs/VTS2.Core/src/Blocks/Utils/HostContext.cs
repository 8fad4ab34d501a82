// Stands in for VTS2.Core.Blocks.Utils.HostContext, the process-wide host VTS2 packages run in.
namespace VTS2.Core.Blocks.Utils {
  /// <summary>
  /// The host packages of this process run in.
  /// </summary>
  public class HostContext {
    /// <summary>
    /// The host of this process.
    /// </summary>
    public static HostContext Instance { get; } = new HostContext();

    /// <summary>
    /// Gets or sets the name of the host machine or service.
    /// </summary>
    public string Name { get; set; } = System.Environment.MachineName;
  }
}
