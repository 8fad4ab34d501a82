// Stands in for RentaRel.VersionServer.Impl.Config.IFileSystemConfiguration, the storage of versions in a working folder.
namespace RentaRel.VersionServer.Impl.Config {
  /// <summary>
  /// A version server whose versions are the files of a working folder.
  /// </summary>
  public interface IFileSystemConfiguration : IVersionServerConfiguration {
    /// <summary>
    /// Watches the working folder, so that changed files are seen without a restart.
    /// </summary>
    void UseWorkingDirectoryWatcher();
  }
}
