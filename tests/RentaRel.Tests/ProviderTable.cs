using System.Configuration;
using System.Data.Common;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;

[assembly: RentaRel.Tests.ClearAmbientTransaction]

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

namespace RentaRel.Tests {
  /// <summary>
  /// Clears the ambient transaction Mono's WCF client leaves on the calling thread, so that the next test on that
  /// thread can open a database connection.
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Assembly)]
  internal sealed class ClearAmbientTransactionAttribute : Xunit.Sdk.BeforeAfterTestAttribute {
    public override void After(System.Reflection.MethodInfo a_methodUnderTest) {
      foreach (var name in new[] { "ambient", "currentScope" })
        typeof(System.Transactions.Transaction).GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)?.SetValue(null, null);
    }
  }
}
