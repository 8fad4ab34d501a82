using System.Data.Common;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices {
  [AttributeUsage(AttributeTargets.Method, Inherited = false)]
  internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace RentaRel.Tests {
  /// <summary>
  /// Reads the ADO.NET provider table (Npgsql, from App.config) once, as the test assembly loads. Mono's System.Web
  /// puts its own configuration system in place the first time a test touches HttpRuntime, and the App.config entries
  /// are not seen after that; the table, once read, stays.
  /// </summary>
  internal static class ProviderTable {
    [ModuleInitializer]
    internal static void Read() => DbProviderFactories.GetFactoryClasses();
  }
}
