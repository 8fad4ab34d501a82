using System;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Npgsql;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor;
using RentaRel.Tests.RentaRelBusinessPlatformWorkflow;
using RentaRel.Framework;
using RentaRel.Framework.Composition.Configuration;
using Xunit;

namespace RentaRel.Tests.ServiceHost
{
  /// <summary>
  /// The service host run as the program runs: the built RentaRel.ServiceHost.exe under Mono, in its own output
  /// folder, on the PostgreSQL database of its App.config.
  /// </summary>
  [Collection("RentaRel.Framework composition")]
  public class ServiceHostTests
  {
    private const string Db = "Host=127.0.0.1;Port=5432;Database=rentarel;Username=rentarel;Password=rentarel";
#if DEBUG
    private const string Configuration = "Debug";
#else
    private const string Configuration = "Release";
#endif

    private static readonly string Sm_root = FindRoot();
    private static readonly string Sm_hostDir = Path.Combine(Sm_root, "RentaRel.ServiceHost", "bin", Configuration);

    [Fact]
    public void RunsInConsoleWritesNodeStatusAndStopsOnSigint()
    {
      var nodeName = ReadAppSetting(Path.Combine(Sm_hostDir, "RentaRel.ServiceHost.exe.config"), "VSFE.NODE_NAME");
      LoadSchema();
      DeleteNode(nodeName);
      try
      {
        using (var host = new HostProcess(Sm_hostDir))
        {
          Assert.True(host.WaitForOutput("RentaRel_ServiceHost started.", 90), host.Output);
          // The menu configuration provider MEF found beside the host, built over its SpecialPages section.
          Assert.Contains("[Server] Registering configuration 'RentaRel.BusinessPlatform.Menu.Configuration.IMenuConfiguration' using 'RentaRel.BusinessPlatform.Services.Host.Configuration.MenuServicesConfigurationProvider'", host.Output);
          // The fixed authentication and localization providers of the host.
          Assert.Contains("[Server] Registering configuration 'RentaRel.BusinessPlatform.Authorization.Configuration.IAuthenticationConfiguration' using 'RentaRel.BusinessPlatform.Services.Host.Configuration.AuthenticationServicesConfigurationProvider'", host.Output);
          Assert.Contains("[Server] Registering configuration 'RentaRel.BusinessPlatform.Application.Contracts.Configuration.IApplicationLocalizationLanguageConfiguration' using 'RentaRel.BusinessPlatform.Web.Configuration.ApplicationLocalizationLanguageServicesConfigurationProvider'", host.Output);
          Assert.True(WaitForNodeStatus(nodeName, "OK"), host.Output);

          // RentaRel.BusinessPlatform.Workflow.Services beside the host: its load-balancing broker listens on NLBHost's port, and its process monitor answers
          // over WCF from the business database.
          var config = XDocument.Load(Path.Combine(Sm_hostDir, "RentaRel.ServiceHost.exe.config")).Root;
          using (var broker = new System.Net.Sockets.TcpClient())
            broker.Connect("127.0.0.1", (int)config.Element("NLBHost").Attribute("Port"));
          var idle = Guid.NewGuid();
          WorkflowDatabase.EnsureSchema();
          WorkflowDatabase.Execute("INSERT INTO WORKFLOW_INSTANCE (WI_INSTANCE_ID, WI_INSTANCE_CREATED, WI_STATE_CHANGED) VALUES (@p0, now(), now());" +
            "INSERT INTO WORKFLOW_MONITOR (WM_INSTANCE_ID, WM_STATUS, WM_STATUS_CHANGED) VALUES (@p0, 1, now())", idle);
          try
          {
            var address = config.Descendants("service").Single(e => ((string)e.Attribute("name")).EndsWith(".WorkflowProcessMonitorService"))
              .Descendants("add").Single().Attribute("baseAddress").Value + nameof(IWorkflowProcessMonitorService);
            var monitor = new ChannelFactory<IWorkflowProcessMonitorService>(new BasicHttpBinding(), address).CreateChannel();
            Assert.True(monitor.AreAllInstancesStoppable(new[] { idle }));
            Assert.False(monitor.AreAllInstancesStoppable(new[] { idle, Guid.NewGuid() }));
          }
          finally
          {
            WorkflowDatabase.Execute("DELETE FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@p0", idle);
          }

          host.Signal("INT");

          Assert.True(host.WaitForExit(60), host.Output);
          Assert.Equal(0, host.ExitCode);
          Assert.Contains("RentaRel_ServiceHost stopped.", host.Output);
          Assert.Equal("STOPPED", ReadNodeStatus(nodeName));
        }
      }
      finally
      {
        DeleteNode(nodeName);
      }
    }

    [Fact]
    public void StartFailsWithFatalLogWhenCentralConfigDatabaseIsUnreachable()
    {
      var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "host001-" + Guid.NewGuid().ToString("N"))).FullName;
      try
      {
        foreach (var file in Directory.GetFiles(Sm_hostDir))
          File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        var configPath = Path.Combine(dir, "RentaRel.ServiceHost.exe.config");
        var config = XDocument.Load(configPath);
        // Nothing listens on port 1 of the loopback: the connection is refused at once.
        config.Descendants("add").Single(e => (string)e.Attribute("name") == "VSFE.CONFIG_DB")
          .SetAttributeValue("connectionString", "Host=127.0.0.1;Port=1;Database=rentarel;Username=rentarel;Password=rentarel");
        config.Save(configPath);

        using (var host = new HostProcess(dir))
        {
          Assert.True(host.WaitForExit(90), host.Output);
          Assert.NotEqual(0, host.ExitCode);
          Assert.Contains("FATAL [ServiceEvents] Unhandled exception occurred: ConfigReplacer: Database configured as key-value source is inaccessible", host.Output);
          Assert.DoesNotContain("started.", host.Output);
        }
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }

    #region Helpers

    /// <summary>
    /// The repository root, found above this source file (tests/RentaRel.Tests/RentaRel.ServiceHost).
    /// </summary>
    private static string FindRoot([CallerFilePath] string a_sourcePath = null) =>
      Path.GetFullPath(Path.Combine(Path.GetDirectoryName(a_sourcePath), "..", "..", ".."));

    private static string ReadAppSetting(string a_configPath, string a_key) =>
      (string)XDocument.Load(a_configPath).Root.Element("appSettings").Elements("add")
        .Single(e => (string)e.Attribute("key") == a_key).Attribute("value");

    private static void LoadSchema()
    {
      using (var connection = new NpgsqlConnection(Db))
      using (var command = new NpgsqlCommand(File.ReadAllText(Path.Combine(Sm_root, "RentaRel.Framework", "sql", "framework.sql")), connection))
      {
        connection.Open();
        command.ExecuteNonQuery();
      }
    }

    private static object Execute(string a_sql, string a_nodeName, bool a_scalar)
    {
      using (var connection = new NpgsqlConnection(Db))
      using (var command = new NpgsqlCommand(a_sql, connection))
      {
        command.Parameters.AddWithValue("name", a_nodeName);
        connection.Open();
        return a_scalar ? command.ExecuteScalar() : command.ExecuteNonQuery();
      }
    }

    private static void DeleteNode(string a_nodeName) => Execute("DELETE FROM NODES WHERE N_NAME = @name", a_nodeName, false);

    private static string ReadNodeStatus(string a_nodeName) => Execute("SELECT N_STATUS FROM NODES WHERE N_NAME = @name", a_nodeName, true) as string;

    /// <summary>
    /// The 'OK' status is written on a pool thread after the start, so it is polled for.
    /// </summary>
    private static bool WaitForNodeStatus(string a_nodeName, string a_status)
    {
      for (int i = 0; i < 50; i++, Thread.Sleep(200))
        if (ReadNodeStatus(a_nodeName) == a_status)
          return true;
      return false;
    }

    /// <summary>
    /// RentaRel.ServiceHost.exe under Mono, started in <c>a_dir</c> with its output collected.
    /// </summary>
    private sealed class HostProcess : IDisposable
    {
      private readonly Process m_process;
      private readonly StringBuilder m_output = new StringBuilder();

      public HostProcess(string a_dir)
      {
        var info = new ProcessStartInfo("mono", "RentaRel.ServiceHost.exe")
        {
          WorkingDirectory = a_dir,
          UseShellExecute = false,
          RedirectStandardOutput = true,
          RedirectStandardError = true,
          RedirectStandardInput = true,
        };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        m_process = new Process { StartInfo = info };
        m_process.OutputDataReceived += (s, e) => { lock (m_output) m_output.AppendLine(e.Data); };
        m_process.ErrorDataReceived += (s, e) => { lock (m_output) m_output.AppendLine(e.Data); };
        m_process.Start();
        m_process.BeginOutputReadLine();
        m_process.BeginErrorReadLine();
      }

      public string Output { get { lock (m_output) return m_output.ToString(); } }

      public int ExitCode => m_process.ExitCode;

      public bool WaitForOutput(string a_text, int a_seconds)
      {
        for (var end = DateTime.UtcNow.AddSeconds(a_seconds); DateTime.UtcNow < end && !m_process.HasExited; Thread.Sleep(200))
          if (Output.Contains(a_text))
            return true;
        return Output.Contains(a_text);
      }

      public void Signal(string a_signal) => Process.Start("kill", "-" + a_signal + " " + m_process.Id).WaitForExit();

      public bool WaitForExit(int a_seconds)
      {
        if (!m_process.WaitForExit(a_seconds * 1000))
          return false;
        m_process.WaitForExit(); // drains the redirected output
        return true;
      }

      public void Dispose()
      {
        if (!m_process.HasExited)
          m_process.Kill();
        m_process.Dispose();
      }
    }

    #endregion
  }
}
