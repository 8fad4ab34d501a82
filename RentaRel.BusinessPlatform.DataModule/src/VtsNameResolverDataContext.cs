using System;
using System.Configuration;
using Vision.DataAccess;
using VTS2.Base.Runtime;

namespace RentaRel.BusinessPlatform.DataModule
{
  /// <summary>
  /// Resolves the data source names of VTS2 runs started by the platform to the platform's connection strings.
  /// </summary>
  public static class VtsNameResolverDataContext
  {
    private static readonly INameResolver Sm_resolver = new ConnectionStringsResolver();

    public static INameResolver Get() => Sm_resolver;

    private sealed class ConnectionStringsResolver : INameResolver
    {
      /// <summary>
      /// The connection string named <paramref name="a_dataSourceName"/>, its dialect by its provider; null when there
      /// is none (the environment does not matter here).
      /// </summary>
      public ClientParams GetClientParams(string a_dataSourceName, string a_environment)
      {
        var settings = ConfigurationManager.ConnectionStrings[a_dataSourceName];
        if (settings == null)
          return null;
        var npgsql = (settings.ProviderName ?? string.Empty).IndexOf("Npgsql", StringComparison.OrdinalIgnoreCase) >= 0;
        return new ClientParams { ConnectionString = settings.ConnectionString, Dialect = npgsql ? ClientParams.DialectTypes.PostgreSql : ClientParams.DialectTypes.SqlServer };
      }
    }
  }
}
