using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace RentaRel.archITekt.Core.CSharpCode.Impl {
  /// <summary>
  /// Set-up shared by the archITekt compilations of user C# code.
  /// </summary>
  public static class RoslynCompiler {
    private static readonly Lazy<IReadOnlyList<MetadataReference>> Sm_defaultReferences =
      new Lazy<IReadOnlyList<MetadataReference>>(BuildDefaultReferences);

    /// <summary>
    /// Gets the framework assemblies every compilation references: mscorlib, System, System.Core,
    /// System.Xml, System.Data, System.ComponentModel.DataAnnotations and the netstandard facade
    /// of the running framework (when present).
    /// </summary>
    public static IReadOnlyList<MetadataReference> DefaultReferences => Sm_defaultReferences.Value;

    private static IReadOnlyList<MetadataReference> BuildDefaultReferences() {
      var assemblies = new[] {
        typeof(object).Assembly,
        typeof(Uri).Assembly,
        typeof(Enumerable).Assembly,
        typeof(System.Xml.XmlDocument).Assembly,
        typeof(System.Data.DataTable).Assembly,
        typeof(System.ComponentModel.DataAnnotations.RequiredAttribute).Assembly
      };
      var paths = assemblies.Select(i => i.Location).Where(i => !string.IsNullOrEmpty(i)).ToList();
      var frameworkDirectory = Path.GetDirectoryName(typeof(object).Assembly.Location) ?? string.Empty;
      var facade = new[] {
        Path.Combine(frameworkDirectory, "Facades", "netstandard.dll"),
        Path.Combine(frameworkDirectory, "netstandard.dll")
      }.FirstOrDefault(File.Exists);
      if (facade != null) {
        paths.Add(facade);
      }
      return paths.Distinct(StringComparer.OrdinalIgnoreCase).Select(i => (MetadataReference)MetadataReference.CreateFromFile(i)).ToList();
    }
  }
}
