using System;
using RentaRel.BusinessPlatform.Lists.Columns;

namespace RentaRel.BusinessPlatform.Lists.UserColumn {
  /// <summary>
  /// A web list column showing a user's name.
  /// </summary>
  [Serializable]
  public class UserNameColumnDefinition : WebColumnDefinition {
  }
}
