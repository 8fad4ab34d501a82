// Stand-in for WebActivatorEx (package not served): runs the start methods that a site's assemblies
// declare with WebActivatorEx.PreApplicationStartMethodAttribute. ASP.NET calls Run before the
// application starts; the methods then run once, at the first request, where the request is at hand.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;

[assembly: PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace WebActivatorEx {
  public static class ActivationManager {
    private static readonly object Sm_lock = new object();
    private static bool Sm_started;

    /// <summary>
    /// Registers the module that runs the start methods.
    /// </summary>
    public static void Run() {
      HttpApplication.RegisterModule(typeof(StartMethodModule));
    }

    /// <summary>
    /// Runs the declared start methods of the site's assemblies once.
    /// </summary>
    public static void RunPreStartMethods() {
      lock (Sm_lock) {
        if (Sm_started)
          return;
        Sm_started = true;
        foreach (var assembly in SiteAssemblies())
          foreach (var attribute in assembly.GetCustomAttributes<PreApplicationStartMethodAttribute>())
            attribute.InvokeMethod();
      }
    }

    private static Assembly[] SiteAssemblies() {
      var bin = HostingEnvironment.IsHosted ? HttpRuntime.BinDirectory : AppDomain.CurrentDomain.BaseDirectory;
      var names = Directory.GetFiles(bin, "*.dll").Select(Path.GetFileNameWithoutExtension);
      return AppDomain.CurrentDomain.GetAssemblies().Where(a_assembly => !a_assembly.IsDynamic && names.Contains(a_assembly.GetName().Name)).ToArray();
    }

    private sealed class StartMethodModule : IHttpModule {
      public void Init(HttpApplication a_application) {
        a_application.BeginRequest += (a_sender, a_args) => RunPreStartMethods();
      }

      public void Dispose() {
      }
    }
  }

  /// <summary>
  /// Declares a public static method of a type to run when the site starts.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class PreApplicationStartMethodAttribute : Attribute {
    public PreApplicationStartMethodAttribute(Type a_type, string a_methodName) {
      Type = a_type;
      MethodName = a_methodName;
    }

    public Type Type { get; }
    public string MethodName { get; }

    public void InvokeMethod() {
      var method = Type.GetMethod(MethodName, BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
      if (method == null)
        throw new InvalidOperationException($"The start method {Type.FullName}.{MethodName} is not a public static method without parameters.");
      method.Invoke(null, null);
    }
  }
}
