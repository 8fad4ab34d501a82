// Stands in for VTS2.Core.Blocks' package runners: a package run on one call record, packages loaded by the host from their files.
using System.Collections.Concurrent;
using System.IO;
using VTS2.Base.Data;
using VTS2.Core.Blocks.Utils;

namespace VTS2.Core.Blocks {
  /// <summary>
  /// Runs a package on one record.
  /// </summary>
  public interface IPackageRunner {
    /// <summary>
    /// Runs the package with <paramref name="a_arguments"/> as its call arguments for the user; gives the run's error
    /// level (0: no error reported by its blocks).
    /// </summary>
    long Run(DataRecord a_arguments, string a_user);
  }

  /// <summary>
  /// Runs a package in this process (<see cref="PackageContext.Run"/>).
  /// </summary>
  public class PackageRunner : IPackageRunner {
    private readonly PackageContext m_package;

    public PackageRunner(PackageContext a_package) {
      m_package = a_package;
    }

    public long Run(DataRecord a_arguments, string a_user) {
      lock (m_package) {
        m_package.Arguments = a_arguments;
        m_package.Run();
        return m_package.RuntimeErrors.Count == 0 ? 0 : 1 + (long)ErrorStatus.Error;
      }
    }
  }

  public static class PackageRunnerExtensions {
    private static readonly ConcurrentDictionary<string, PackageContext> Sm_packages = new ConcurrentDictionary<string, PackageContext>();

    /// <summary>
    /// Gets the package stored (as XML) in the file at <paramref name="a_path"/>, loaded once per path.
    /// </summary>
    public static PackageContext GetLoadPackage(this HostContext a_host, string a_path) {
      return Sm_packages.GetOrAdd(a_path, a_file => {
        var package = PackageContext.Deserialize(File.ReadAllText(a_file));
        package.HostContext = a_host;
        return package;
      });
    }

    public static IPackageRunner CreateRunner(this PackageContext a_package) {
      return new PackageRunner(a_package);
    }
  }
}
