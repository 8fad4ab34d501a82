// Stands in for the version server's lookups of a version's name and type.
using System;
using System.IO;

namespace RentaRel.VersionServer {
  public static class VersionServerServiceExtensions {
    /// <summary>
    /// Gets the type of a version (the extension of its full path, without the dot).
    /// </summary>
    public static string GetVersionType(this IVersionServerService a_service, Guid a_versionId) {
      return Path.GetExtension(a_service.GetVersionFullPath(a_versionId)).TrimStart('.');
    }

    /// <summary>
    /// Gets the full name of a version: its name and type.
    /// </summary>
    public static string GetVersionFullName(this IVersionServerService a_service, Guid a_versionId) {
      return a_service.GetVersionFullPath(a_versionId).Split('/').Last();
    }

    private static string Last(this string[] a_parts) {
      return a_parts[a_parts.Length - 1];
    }
  }
}
