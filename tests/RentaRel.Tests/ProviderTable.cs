using System.Configuration;
using System.Data.Common;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;

namespace System.Runtime.CompilerServices {
  [AttributeUsage(AttributeTargets.Method, Inherited = false)]
  internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace RentaRel.Tests {
  /// <summary>
  /// Keeps the test assembly's App.config in force. Mono's System.Web puts its own configuration system in place the
  /// first time anything touches HttpRuntime, and App.config is not seen after that: here that happens once, as the
  /// assembly loads, and the client configuration system is put back.
  /// </summary>
  internal static class ProviderTable {
    [ModuleInitializer]
    internal static void Read() {
      var configSystemFI = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
      DbProviderFactories.GetFactoryClasses();
      var clientConfigSystem = configSystemFI?.GetValue(null);
      RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
      if (clientConfigSystem != null)
        configSystemFI.SetValue(null, clientConfigSystem);
    }
  }
}
