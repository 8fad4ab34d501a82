// Stands in for the version server's configuration extensions: the registration of a content format read from a TextReader.
using System;
using System.IO;
using Unity;

namespace RentaRel.VersionServer.Impl.Config {
  public static class ConfigurationExtensions {
    /// <summary>
    /// Registers how stored text is read as <typeparamref name="T"/>, in the same registry as
    /// <see cref="VersionServerContentDeserialization"/>; the aliases are the content's other type names.
    /// </summary>
    public static void RegisterVersionServerContentDeserialization<T>(this IUnityContainer a_container, Func<TextReader, VersionId, T> a_deserializer, string[] a_aliases) {
      a_container.RegisterVersionServerContentDeserialization<T>((StreamReader r, VersionId id) => a_deserializer(r, id));
    }
  }
}
