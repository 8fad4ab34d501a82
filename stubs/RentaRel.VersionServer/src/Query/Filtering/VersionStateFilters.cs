// Stands in for the version server's filters on a version's state and place: DeletedFilter, IsValidFilter,
// IsNewFilter, CheckedOutFilter and PathFilter (RentaRel.VersionServer.Query.Filtering).
using System;
using RentaRel.VersionServer.Integration;

namespace RentaRel.VersionServer.Query.Filtering {
  /// <summary>
  /// Matches deleted, or undeleted, versions.
  /// </summary>
  public sealed class DeletedFilter : Filter {
    private readonly bool m_deleted;

    public DeletedFilter(bool a_deleted) {
      m_deleted = a_deleted;
    }

    public override bool IsMatch(VersionInfo a_version) {
      return a_version.IsDeleted == m_deleted;
    }
  }

  /// <summary>
  /// Matches versions with valid, or invalid, content.
  /// </summary>
  public sealed class IsValidFilter : Filter {
    private readonly bool m_valid;

    public IsValidFilter(bool a_valid) {
      m_valid = a_valid;
    }

    public override bool IsMatch(VersionInfo a_version) {
      return a_version.IsValid == m_valid;
    }
  }

  /// <summary>
  /// Matches versions not yet checked in for the first time, or, with <see cref="No"/>, the others.
  /// </summary>
  public sealed class IsNewFilter : Filter {
    public static readonly IsNewFilter No = new IsNewFilter(false);

    private readonly bool m_new;

    public IsNewFilter(bool a_new) {
      m_new = a_new;
    }

    public override bool IsMatch(VersionInfo a_version) {
      return a_version.IsNew == m_new;
    }
  }

  /// <summary>
  /// Matches versions checked out by the user of a context.
  /// </summary>
  public sealed class CheckedOutFilter : Filter {
    private readonly string m_user;

    public CheckedOutFilter(VersionServerContext a_context) {
      m_user = a_context.User;
    }

    public override bool IsMatch(VersionInfo a_version) {
      return a_version.IsCheckedOut && string.Equals(a_version.EditedHistory?.UserId, m_user, StringComparison.OrdinalIgnoreCase);
    }
  }

  /// <summary>
  /// Matches versions in a folder, or with <c>a_recursive</c> also in its subfolders.
  /// </summary>
  public sealed class PathFilter : Filter {
    private readonly string m_path;
    private readonly bool m_recursive;

    public PathFilter(string a_path, bool a_recursive) {
      m_path = a_path.TrimEnd('/');
      m_recursive = a_recursive;
    }

    public override bool IsMatch(VersionInfo a_version) {
      var path = (a_version.Path ?? string.Empty).TrimEnd('/');
      return string.Equals(path, m_path, StringComparison.OrdinalIgnoreCase)
        || m_recursive && path.StartsWith(m_path + "/", StringComparison.OrdinalIgnoreCase);
    }
  }
}
