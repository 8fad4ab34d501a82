using System;
using System.Configuration;
using System.Data.Common;
using RentaRel.Framework.Data.Configuration;

namespace RentaRel.Framework.Data.ADO
{
  /// <summary>
  /// Creates ADO.NET data contexts: on a connection of their own, made by the provider of the connection string
  /// the context's settings name (DbProviderFactories), or on the connection of another context.
  /// </summary>
  public class ADODataContextFactory : INamedDataContextFactory
  {
    private readonly Func<IConnectionDataContext> m_owner;

    public ADODataContextFactory()
    {
    }

    /// <summary>
    /// Creates contexts that work on the connection and transaction of the context given when they are made.
    /// </summary>
    public ADODataContextFactory(Func<IConnectionDataContext> a_owner)
    {
      m_owner = a_owner;
    }

    /// <summary>
    /// Creates the default context (of the <see cref="DataContext.DefaultName"/> settings).
    /// </summary>
    public IDataContext CreateDataContext()
    {
      return CreateDataContext(DataContext.DefaultName);
    }

    public IDataContext CreateDataContext(string a_name)
    {
      if (m_owner != null)
        return new ADODataContext(a_name, m_owner());

      var connectionStringName = DataContextSettings.GetSettings().GetConnectionStringName(a_name);
      var settings = ConfigurationManager.ConnectionStrings[connectionStringName];
      if (settings == null)
        throw new ConfigurationErrorsException(string.Format("The connection string '{0}' of the data context '{1}' is not configured.", connectionStringName, a_name));

      var factory = DbProviderFactories.GetFactory(string.IsNullOrEmpty(settings.ProviderName) ? "System.Data.SqlClient" : settings.ProviderName);
      return new ADODataContext(a_name, () =>
      {
        var connection = factory.CreateConnection();
        connection.ConnectionString = settings.ConnectionString;
        return connection;
      });
    }
  }
}
