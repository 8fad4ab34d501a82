using RentaRel.Framework.ComponentModel.Editors;

namespace RentaRel.BusinessPlatform.Guts.Security.User {
  /// <summary>
  /// The designer's editor of a list of role names.
  /// </summary>
  public class RolesEditor : RolesEditorService {
  }
}
