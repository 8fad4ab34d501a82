using NLog;

namespace RentaRel.BusinessPlatform.Common.Logging {
  /// <summary>
  /// The name of the component this process runs as, given to every log entry (the NLog global property
  /// "ComponentName").
  /// </summary>
  public static class ComponentLoggingContext {
    private const string PropertyName = "ComponentName";

    public static string ComponentName {
      get { return GlobalDiagnosticsContext.Get(PropertyName); }
      set { GlobalDiagnosticsContext.Set(PropertyName, value); }
    }
  }
}
