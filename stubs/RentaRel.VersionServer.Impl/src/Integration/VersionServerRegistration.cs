// Stands in for the version server's container registration (RentaRel.VersionServer.Impl.Integration):
// the connection string names the working folder the versions are kept in (relative to the program's
// folder); its provider is empty or "FileSystem", as the stand-in keeps no versions in a database.
using System;
using System.Configuration;
using System.IO;
using RentaRel.VersionServer.Impl.Config;
using Unity;

namespace RentaRel.VersionServer.Impl.Integration {
  /// <summary>
  /// Registers version servers in a container.
  /// </summary>
  public static class VersionServerRegistration {
    /// <summary>
    /// Registers the version server kept where the connection string <paramref name="a_connectionStringName"/>
    /// says, as the context kind <paramref name="a_contextName"/>, and returns its storage configuration.
    /// </summary>
    public static IVersionServerConfiguration RegisterVersionServer(this IUnityContainer a_container, string a_connectionStringName, string a_contextName) {
      var connectionString = ConfigurationManager.ConnectionStrings[a_connectionStringName];
      if (connectionString == null)
        throw new ConfigurationErrorsException("The connection string '" + a_connectionStringName + "' is missing.");
      if (!string.IsNullOrEmpty(connectionString.ProviderName) && connectionString.ProviderName != "FileSystem")
        throw new NotSupportedException("The version server keeps versions in a working folder only (provider 'FileSystem'), not with '"
          + connectionString.ProviderName + "'.");

      var versionServer = new FileSystemVersionServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, connectionString.ConnectionString));
      a_container.RegisterInstance(a_contextName, versionServer);
      return new FileSystemConfiguration(versionServer);
    }

    /// <summary>
    /// Registers, as the version server of the program, a cache over the version server of the context
    /// kind <paramref name="a_contextName"/>.
    /// </summary>
    public static void RegisterCachedVersionServer(this IUnityContainer a_container, string a_contextName) {
      var cached = new CachedVersionServer(a_container.Resolve<FileSystemVersionServer>(a_contextName));
      a_container.RegisterInstance<IVersionServerService>(cached);
      a_container.RegisterInstance<IVersionServerBrowser>(cached);
    }

    private sealed class FileSystemConfiguration : IFileSystemConfiguration {
      private readonly FileSystemVersionServer m_versionServer;

      public FileSystemConfiguration(FileSystemVersionServer a_versionServer) {
        m_versionServer = a_versionServer;
      }

      public void UseWorkingDirectoryWatcher() {
        m_versionServer.WatchWorkingDirectory();
      }
    }
  }
}
