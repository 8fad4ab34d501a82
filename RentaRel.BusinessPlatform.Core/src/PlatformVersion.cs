using System.Reflection;

namespace RentaRel.BusinessPlatform.Core {
  /// <summary>
  /// The versions of the platform and of the application it runs.
  /// </summary>
  public static class PlatformVersion {
    /// <summary>
    /// Gets the version of the business platform (its core assembly).
    /// </summary>
    public static string VBPVersion {
      get { return typeof(PlatformVersion).Assembly.GetName().Version.ToString(); }
    }

    /// <summary>
    /// Gets the version of the application's assemblies (the entry assembly).
    /// </summary>
    public static string AppAssembliesVersion {
      get { return Assembly.GetEntryAssembly()?.GetName().Version.ToString(); }
    }

    /// <summary>
    /// Gets the application's informational version (the entry assembly's product version).
    /// </summary>
    public static string AppVersion {
      get {
        var entry = Assembly.GetEntryAssembly();
        return entry?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? AppAssembliesVersion;
      }
    }
  }
}
