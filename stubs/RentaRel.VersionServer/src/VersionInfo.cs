// Stands in for RentaRel.VersionServer.VersionInfo, the description of a version kept by the version server.
using System;
using System.Collections.Generic;

namespace RentaRel.VersionServer {
  /// <summary>
  /// Describes one stored version: its id, place in the tree, type and attributes.
  /// </summary>
  public partial class VersionInfo {
    /// <summary>
    /// Gets or sets the version id.
    /// </summary>
    public VersionId Id { get; set; }

    /// <summary>
    /// Gets or sets the name (without the type).
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the type (the file extension, e.g. <c>menu</c>).
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    /// Gets or sets the folder path, e.g. <c>/Rights/Lists</c>.
    /// </summary>
    public string Path { get; set; }

    /// <summary>
    /// Gets the attributes set on the version (e.g. <c>Default</c> = <c>true</c>).
    /// </summary>
    public IDictionary<string, string> Attributes { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Gets the full path: folder path, name and type, e.g. <c>/Rights/Lists/Orders.right</c>.
    /// </summary>
    public string FullPath {
      get { return (Path ?? string.Empty).TrimEnd('/') + "/" + Name + (string.IsNullOrEmpty(Type) ? string.Empty : "." + Type); }
    }
  }
}
