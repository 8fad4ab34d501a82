// Stands in for VTS2.Base.App, the process-wide VTS2 application object (data source name resolution).
using System;
using System.Collections.Generic;
using Vision.DataAccess;
using VTS2.Base.Runtime;

namespace VTS2.Base {
  /// <summary>
  /// The VTS2 application of this process.
  /// </summary>
  public partial class App {
    /// <summary>
    /// The application.
    /// </summary>
    public static App Instance { get; } = new App();

    /// <summary>
    /// Gets or sets what turns data source names into client settings.
    /// </summary>
    public INameResolver NameResolver { get; set; } = new DataSourceRegistry();
  }

  /// <summary>
  /// Data sources registered in code, by name and environment (null environment for any).
  /// </summary>
  public class DataSourceRegistry : INameResolver {
    private readonly Dictionary<Tuple<string, string>, ClientParams> m_sources = new Dictionary<Tuple<string, string>, ClientParams>();

    /// <summary>
    /// Registers the settings of a data source.
    /// </summary>
    public void Register(string a_dataSourceName, string a_environment, ClientParams a_params) {
      m_sources[Tuple.Create(a_dataSourceName, a_environment)] = a_params;
    }

    public ClientParams GetClientParams(string a_dataSourceName, string a_environment) {
      ClientParams result;
      if (m_sources.TryGetValue(Tuple.Create(a_dataSourceName, a_environment), out result)) {
        return result;
      }
      return m_sources.TryGetValue(Tuple.Create(a_dataSourceName, (string)null), out result) ? result : null;
    }
  }
}
