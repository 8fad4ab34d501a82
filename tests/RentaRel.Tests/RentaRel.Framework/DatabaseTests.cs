/*
 * Runs the node registry and the central keys of ConfigReplacer against a live PostgreSQL
 * database. The constructor applies the framework schema and creates a temporary directory. Each
 * test puts a random id into every row name, so Dispose can delete exactly that test's rows with a
 * LIKE match.
 */
using System;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Npgsql;
using RentaRel.Framework.Environment.Configuration;
using Xunit;

namespace RentaRel.Tests.RentaRelFramework
{
  /// <summary>
  /// The node registry and the central key/value store on PostgreSQL, reached as the program reaches them: through
  /// a <see cref="ConnectionStringSettings"/> whose provider (<c>Npgsql</c>) is registered in the test configuration.
  /// </summary>
  public class DatabaseTests : IDisposable
  {
    private const string CONNECTION_STRING = "Host=127.0.0.1;Port=5432;Database=rentarel;Username=rentarel;Password=rentarel";
    private static readonly ConnectionStringSettings Sm_settings = new ConnectionStringSettings("VSFE.CONFIG_DB", CONNECTION_STRING, "Npgsql");

    /// <summary>
    /// Twelve hex characters of a new Guid; every node name and key a test creates contains them.
    /// </summary>
    private readonly string m_id = Guid.NewGuid().ToString("N").Substring(0, 12);
    private readonly string m_dir;

    public DatabaseTests()
    {
      Execute(File.ReadAllText(SchemaPath()));
      m_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "db020-" + m_id)).FullName;
    }

    public void Dispose()
    {
      Execute("DELETE FROM NODES WHERE N_NAME LIKE @p; DELETE FROM CONFIG_KEYS WHERE CK_KEY LIKE @p", "%" + m_id + "%");
      Directory.Delete(m_dir, true);
    }

    [Fact]
    public void NodeRegistersItselfAndConsumesCommandFromItsRow()
    {
      var nodeName = "node-" + m_id;
      var node = EnvNode.Create();
      node.NodeName = nodeName;
      node.UpdateDbPeriod = 0;
      node.NodeRegistry = new DbEnvNodeRegistry(Sm_settings, new BootstrappingLogger("test020"));
      string received = null;
      node.CommandHandlers += (a_sender, a_args) => { received = a_args.Command; return a_args.Command.StartsWith("DIAG"); };

      node.Start();
      // The row may appear only after Start returns, so this polls up to 100 times, 100 ms apart,
      // before writing a command into the row.
      for (var i = 0; i < 100 && Scalar("SELECT COUNT(*) FROM NODES WHERE N_NAME=@p", nodeName).ToString() == "0"; i++)
        Thread.Sleep(100);
      // The handler records the command and returns true for commands starting with DIAG; the test
      // expects N_COMMAND_INPUT to be emptied afterwards.
      Execute("UPDATE NODES SET N_COMMAND_INPUT='DIAG 2' WHERE N_NAME=@p", nodeName);
      node.SetStatus("OK", true);
      node.Stop();

      Assert.Equal("DIAG 2", received);
      Assert.Equal("OK", Scalar("SELECT N_STATUS FROM NODES WHERE N_NAME=@p", nodeName));
      Assert.Equal("", Scalar("SELECT N_COMMAND_INPUT FROM NODES WHERE N_NAME=@p", nodeName));
      Assert.Equal(node.CurrentData.PID, Scalar("SELECT N_PID FROM NODES WHERE N_NAME=@p", nodeName));
    }

    [Fact]
    public void RegistryReadsBackWhatItWrote()
    {
      var registry = new DbEnvNodeRegistry(Sm_settings, new BootstrappingLogger("test020"));
      var data = new EnvNode.NodeData { Status = "STARTING", HostName = "h", PID = "7/1", StartDate = new DateTime(2024, 5, 6, 7, 8, 9) };

      // An unknown node name reads as null, and a row written by InsertNodeData reads back with
      // the same id, an empty IP and no status date.
      Assert.Null(registry.GetNodeData("none-" + m_id));
      registry.InsertNodeData("n-" + m_id, data);
      var read = registry.GetNodeData("n-" + m_id);

      Assert.True(read.IsSameIdAs(data));
      Assert.Equal("", read.IP);
      Assert.Null(read.StatusDate);
    }

    [Theory]
    [InlineData("node-x", "for node")]
    [InlineData("node-y", "for all")]
    public void CentralKeyForThisNodeWinsOverGeneralKey(string a_nodeName, string a_expected)
    {
      var key = "RR020_" + m_id;
      // One general row with no node name and one row for node-x: node-x must get its own value,
      // and node-y the general one.
      Execute("INSERT INTO CONFIG_KEYS (CK_KEY, CK_VALUE, CK_SENSITIVE, CK_NODE_NAME) VALUES (@p, 'for all', false, NULL)", key);
      Execute("INSERT INTO CONFIG_KEYS (CK_KEY, CK_VALUE, CK_SENSITIVE, CK_NODE_NAME) VALUES (@p, 'for node', false, 'node-x')", key);
      var configPath = Path.Combine(m_dir, "app.config");
      File.WriteAllText(configPath, "<configuration><appSettings><add key=\"Key\" value=\"{" + key + "}\" /></appSettings></configuration>");
      var replacer = new ConfigReplacer { ConfigDbConnectionString = Sm_settings, NodeName = a_nodeName };

      replacer.Load(configPath);
      replacer.Replace();

      Assert.Equal(a_expected, replacer.GetMapped("{" + key + "}"));
    }

    private static string SchemaPath([CallerFilePath] string a_thisFile = null) =>
      Path.Combine(Path.GetDirectoryName(a_thisFile), "..", "..", "..", "RentaRel.Framework", "sql", "framework.sql");

    private static void Execute(string a_sql, object a_param = null) => Scalar(a_sql, a_param);

    private static object Scalar(string a_sql, object a_param)
    {
      using (var connection = new NpgsqlConnection(CONNECTION_STRING))
      using (var command = new NpgsqlCommand(a_sql, connection))
      {
        if (a_param != null)
          command.Parameters.AddWithValue("p", a_param);
        connection.Open();
        return command.ExecuteScalar();
      }
    }
  }
}
