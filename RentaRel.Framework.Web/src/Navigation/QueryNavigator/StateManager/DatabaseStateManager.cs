/*
 * Stores each navigation step's state as XML text in a NAVIGATION_STATE row keyed by user id, page
 * URL and step key. The provider factory and connection string are read from configuration once,
 * in the constructor. Every public method runs one SQL statement through Execute, which opens a
 * new connection for that call and binds the user, URL and key parameters. Saving replaces a key's
 * state by deleting its rows and then inserting one.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Xml.Serialization;
using RentaRel.Framework.Web.Core.Configuration;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Framework.Web.Navigation.QueryNavigator.StateManager
{
  /// <summary>
  /// Keeps the navigator's step states in the table NAVIGATION_STATE (sql/navigation_state.sql), XML-serialized,
  /// in the database named by the WebControlConfig element WebSectionStateManager (ConnectionStringName,
  /// DataProvider: the ADO.NET provider's invariant name).
  /// </summary>
  public class DatabaseStateManager : IStateManager
  {
    private readonly DbProviderFactory m_factory;
    private readonly string m_connectionString;

    public DatabaseStateManager()
    {
      var config = WebControlConfig.Config.WebSectionStateManager;
      m_factory = DbProviderFactories.GetFactory(config.DataProvider);
      m_connectionString = ConfigurationManager.ConnectionStrings[config.ConnectionStringName].ConnectionString;
    }

    public IPersistedState LoadState(Type a_oType, string a_strUserID, Uri a_strUrl, string a_strKey)
    {
      // ExecuteScalar gives null when no row matches, and the as cast turns a DBNull into null
      // too. Either way the method returns null, and the navigator then creates a fresh state.
      var xml = Execute(c => c.ExecuteScalar(),
        "SELECT NS_STATE FROM NAVIGATION_STATE WHERE NS_USER_ID = @user AND NS_URL = @url AND NS_KEY = @key",
        a_strUserID, a_strUrl, a_strKey) as string;
      // The XML is read with the type the caller passes, while SaveState writes it with the
      // object's runtime type, so the two must be the same type for the state to read back.
      return xml == null ? null : (IPersistedState)new XmlSerializer(a_oType).Deserialize(new StringReader(xml));
    }

    public void SaveState(IPersistedState a_Object, string a_strUserID, Uri a_strUrl, string a_strKey)
    {
      var xml = new StringWriter();
      new XmlSerializer(a_Object.GetType()).Serialize(xml, a_Object);
      // The delete and the insert each run on their own connection.
      ClearState(a_strUserID, a_strUrl, a_strKey);
      Execute(c =>
      {
        AddParameter(c, "state", xml.ToString());
        // The server's local time of the save.
        AddParameter(c, "saved", DateTime.Now);
        return c.ExecuteNonQuery();
      }, "INSERT INTO NAVIGATION_STATE (NS_USER_ID, NS_URL, NS_KEY, NS_STATE, NS_SAVED) VALUES (@user, @url, @key, @state, @saved)",
        a_strUserID, a_strUrl, a_strKey);
    }

    public void Clear(string a_strUserID, Uri a_strUrl)
    {
      Execute(c => c.ExecuteNonQuery(), "DELETE FROM NAVIGATION_STATE WHERE NS_USER_ID = @user AND NS_URL = @url", a_strUserID, a_strUrl, null);
    }

    public void ClearAll(string a_strUserID)
    {
      // Null URL and key leave those parameters unbound, since this statement has no such
      // placeholders.
      Execute(c => c.ExecuteNonQuery(), "DELETE FROM NAVIGATION_STATE WHERE NS_USER_ID = @user", a_strUserID, null, null);
    }

    public void ClearState(string a_strUserID, Uri a_strUrl, string a_strKey)
    {
      Execute(c => c.ExecuteNonQuery(), "DELETE FROM NAVIGATION_STATE WHERE NS_USER_ID = @user AND NS_URL = @url AND NS_KEY = @key",
        a_strUserID, a_strUrl, a_strKey);
    }

    /// <summary>
    /// a_run gets the command with its connection open and user bound. URL and key are bound only
    /// when not null. The using blocks dispose the command and the connection once a_run returns,
    /// so a_run must finish all its work with them inside.
    /// </summary>
    private object Execute(Func<DbCommand, object> a_run, string a_sql, string a_user, Uri a_url, string a_key)
    {
      using (var connection = m_factory.CreateConnection())
      using (var command = connection.CreateCommand())
      {
        connection.ConnectionString = m_connectionString;
        command.CommandText = a_sql;
        AddParameter(command, "user", a_user);
        if (a_url != null)
        {
          AddParameter(command, "url", a_url.ToString());
        }
        if (a_key != null)
        {
          AddParameter(command, "key", a_key);
        }
        // Opened only after the command text and all parameters are set.
        connection.Open();
        return a_run(command);
      }
    }

    private static void AddParameter(DbCommand a_command, string a_name, object a_value)
    {
      var parameter = a_command.CreateParameter();
      parameter.ParameterName = a_name;
      parameter.Value = a_value;
      a_command.Parameters.Add(parameter);
    }
  }
}
