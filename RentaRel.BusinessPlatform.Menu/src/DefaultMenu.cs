using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Query.Filtering;

namespace RentaRel.BusinessPlatform.Menu {
  /// <summary>
  /// A menu definition marked in the version server as the default one: the menu shown when no
  /// other was chosen. Only one menu may be so marked.
  /// </summary>
  public sealed class DefaultMenu {
    #region Fields

    /// <summary>
    /// The version type of menu definitions.
    /// </summary>
    public const string MenuVersionType = "menu";

    /// <summary>
    /// The version attribute that marks the default menu (value <c>true</c>).
    /// </summary>
    public const string DefaultAttribute = "Default";

    #endregion

    #region Constructors

    private DefaultMenu(Guid a_id, string a_name) {
      Id = a_id;
      Name = a_name;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the id of the menu definition's version.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets the menu definition's name.
    /// </summary>
    public string Name { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the default menu, or <see langword="null"/> if no menu is marked as default.
    /// </summary>
    public static DefaultMenu Get() {
      return GetAll().FirstOrDefault();
    }

    /// <summary>
    /// Gets every menu marked as default.
    /// </summary>
    public static IList<DefaultMenu> GetAll() {
      return ObjectBuilder.GetInstance<IVersionServerBrowser>()
                          .GetVersions(new TypeFilter(MenuVersionType))
                          .Where(IsDefault)
                          .Select(v => new DefaultMenu(v.Id.Id, v.Name))
                          .ToList();
    }

    private static bool IsDefault(VersionInfo a_version) {
      string value;
      bool isDefault;
      return a_version.Attributes.TryGetValue(DefaultAttribute, out value) && bool.TryParse(value, out isDefault) && isDefault;
    }

    #endregion
  }
}
