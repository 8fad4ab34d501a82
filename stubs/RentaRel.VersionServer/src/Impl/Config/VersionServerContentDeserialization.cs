// Stands in for the version server's registry of content formats: how the stored text of a version is read as a type.
using System;
using System.Collections.Concurrent;
using System.IO;
using Unity;

namespace RentaRel.VersionServer.Impl.Config {
  public static class VersionServerContentDeserialization {
    private static readonly ConcurrentDictionary<Type, Func<StreamReader, VersionId, object>> Sm_deserializers =
      new ConcurrentDictionary<Type, Func<StreamReader, VersionId, object>>();

    /// <summary>
    /// Registers how stored text is read as <typeparamref name="T"/>; a later registration replaces an earlier one.
    /// </summary>
    public static void RegisterVersionServerContentDeserialization<T>(this IUnityContainer a_container, Func<StreamReader, VersionId, T> a_deserializer) {
      Sm_deserializers[typeof(T)] = (r, id) => a_deserializer(r, id);
    }

    /// <summary>
    /// Reads stored text as <paramref name="a_type"/>, when a format for it is registered.
    /// </summary>
    public static bool TryDeserialize(Type a_type, string a_text, VersionId a_versionId, out object a_content) {
      Func<StreamReader, VersionId, object> deserializer;
      if (!Sm_deserializers.TryGetValue(a_type, out deserializer)) {
        a_content = null;
        return false;
      }

      using (var reader = new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(a_text)))) {
        a_content = deserializer(reader, a_versionId);
      }
      return true;
    }
  }
}
