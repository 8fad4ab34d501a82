// Stands in for RentaRel.VersionServer.VersionInfo, the description of a version: its state in the version
// server (validity, check-out, new, deleted) and who created, changed and checked it out.
using System;

namespace RentaRel.VersionServer {
  public partial class VersionInfo {
    /// <summary>
    /// Initializes a new instance of the <see cref="VersionInfo"/> class.
    /// </summary>
    public VersionInfo() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="VersionInfo"/> class for a version of the type
    /// <paramref name="a_type"/> named <paramref name="a_name"/> in the folder <paramref name="a_path"/>.
    /// </summary>
    public VersionInfo(VersionId a_id, string a_type, string a_path, string a_name) {
      Id = a_id;
      Type = a_type;
      Path = a_path;
      Name = a_name;
    }

    /// <summary>
    /// Gets the name with the type, e.g. <c>Orders.right</c>.
    /// </summary>
    public string FullName {
      get { return Name + (string.IsNullOrEmpty(Type) ? string.Empty : "." + Type); }
    }

    /// <summary>
    /// Gets or sets the id of the user who created the version.
    /// </summary>
    public string CreatorId { get; set; }

    /// <summary>
    /// Gets or sets the description the version was saved with.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets when the version was created.
    /// </summary>
    public DateTime CreationDate { get; set; }

    /// <summary>
    /// Gets or sets the catalog (the top folder of the path) the version belongs to.
    /// </summary>
    public string Catalog { get; set; }

    /// <summary>
    /// Gets or sets the id of the user who changed the version last.
    /// </summary>
    public string ModifierId { get; set; }

    /// <summary>
    /// Gets or sets when the version was changed last.
    /// </summary>
    public DateTime ModificationDate { get; set; }

    /// <summary>
    /// Gets or sets whether the content is valid (to be used by programs).
    /// </summary>
    public bool IsValid { get; set; } = true;

    /// <summary>
    /// Gets or sets whether the version was created and not checked in yet.
    /// </summary>
    public bool IsNew { get; set; }

    /// <summary>
    /// Gets or sets whether the version is deleted.
    /// </summary>
    public bool IsDeleted { get; set; }

    /// <summary>
    /// Gets or sets whether the version is checked out.
    /// </summary>
    public bool IsCheckedOut { get; set; }

    /// <summary>
    /// Gets or sets the last check-out: who holds the version for editing.
    /// </summary>
    public VersionHistoryInfo EditedHistory { get; set; }
  }

  /// <summary>
  /// One entry of a version's history: who did it, when.
  /// </summary>
  public class VersionHistoryInfo {
    /// <summary>
    /// Gets or sets the user's id.
    /// </summary>
    public string UserId { get; set; }

    /// <summary>
    /// Gets or sets when it was done.
    /// </summary>
    public DateTime Date { get; set; }
  }
}
