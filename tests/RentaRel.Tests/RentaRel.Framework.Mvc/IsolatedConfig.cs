using System;
using System.Diagnostics;
using System.IO;
using System.Web.Hosting;

namespace RentaRel.Tests.RentaRelFrameworkMvc
{
  /// <summary>
  /// Runs scenarios inside an ASP.NET application domain hosted over a folder whose Web.config holds
  /// a site's appSettings: code that reads its settings once cannot be given them otherwise. The
  /// folder's bin is this test's output folder. The domain is made once and kept (Mono does not
  /// survive remaking it).
  /// </summary>
  internal static class IsolatedConfig
  {
    public sealed class Host : MarshalByRefObject
    {
      public string Run(string a_scenarioType) => ((IScenario)Activator.CreateInstance(Type.GetType(a_scenarioType, true))).Run();
    }

    private static readonly Lazy<Host> Sm_host = new Lazy<Host>(() =>
    {
      var siteFolder = Path.Combine(Path.GetTempPath(), $"rentarel-framework-mvc-{Guid.NewGuid():N}");
      Directory.CreateDirectory(siteFolder);
      File.WriteAllText(Path.Combine(siteFolder, "Web.config"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>"
        + "<add key=\"SystemTimeZone\" value=\"Local\" />"
        + "<add key=\"LogRequestWebTimeMs\" value=\"0\" />"
        + "</appSettings></configuration>");
      using (var link = Process.Start(new ProcessStartInfo("ln", $"-s \"{AppDomain.CurrentDomain.BaseDirectory}\" \"{Path.Combine(siteFolder, "bin")}\"") { UseShellExecute = false }))
        link.WaitForExit();
      return (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", siteFolder);
    });

    public static string Run<TScenario>() where TScenario : IScenario, new() => Sm_host.Value.Run(typeof(TScenario).AssemblyQualifiedName);
  }

  internal interface IScenario
  {
    string Run();
  }
}
