// Stands in for the VTS2 profiles the business platform web site loads: the VDS document profile (its dictionary
// loader and document block), the VBP profile (EDMX query extension of maps, business parameters custom code) and
// the version server profile (a file resolver handler for version server paths).
using System;
using System.Collections.Generic;
using VTS2.Base.Data.Dictionaries;
using VTS2.Base.Data.Map;
using VTS2.Base.Expression.CustomCode;
using VTS2.Core.Remote;

namespace VTS2.Profiles.VDS {
  /// <summary>
  /// Makes the dictionary loaders of the VDS profile.
  /// </summary>
  public class QuavazoDictionaryLoaderFactory : IDictionaryLoaderFactory {
    public IDictionaryLoader Create() => new QuavazoDictionaryLoader();
  }

  /// <summary>
  /// Dictionaries registered in the process, by name.
  /// </summary>
  public class QuavazoDictionaryLoader : IDictionaryLoader {
    public static readonly Dictionary<string, IDictionary<object, object>> Dictionaries = new Dictionary<string, IDictionary<object, object>>();

    public object Lookup(string a_dictionary, object a_key) =>
      Dictionaries.TryGetValue(a_dictionary, out var dictionary) && dictionary.TryGetValue(a_key, out var value) ? value : null;
  }
}

namespace VTS2.Profiles.VDS.Blocks {
  /// <summary>
  /// The VDS block that creates a document.
  /// </summary>
  public class CreateDocumentBlock {
    public override string ToString() => "CreateDocument";
  }
}

namespace VTS2.Profiles.VBP.Data.Map {
  /// <summary>
  /// The extension of maps in place that reads data through EDMX queries.
  /// </summary>
  public class EdmxQuerySmipExtensionFactory : ISmipExtensionFactory {
  }

  /// <summary>
  /// The business parameters custom code.
  /// </summary>
  public class BusinessParametersCCBase : ICustomCodeFactory {
    public static BusinessParametersCCBase I { get; } = new BusinessParametersCCBase();
  }
}

namespace VTS2.Profiles.VersionServer.Common {
  /// <summary>
  /// Answers the file resolver for version server paths (vs://{version id}).
  /// </summary>
  public abstract class VtsVersionServerBase {
    public const string Scheme = "vs://";

    public static VtsVersionServerBase Instance { get; set; }

    public void VSAmITheHandler(object a_sender, FileResolveEventArgs a_args) {
      if (a_args.Stream == null && a_args.Path.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase)
          && Guid.TryParse(a_args.Path.Substring(Scheme.Length), out var versionId))
        a_args.Stream = Open(versionId);
    }

    /// <summary>
    /// The content of the valid version <paramref name="a_versionId"/>.
    /// </summary>
    protected abstract System.IO.Stream Open(Guid a_versionId);
  }
}
