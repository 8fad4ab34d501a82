using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Guts.Security.User {
  /// <summary>
  /// A user known by id, with the roles given.
  /// </summary>
  public class UserInfo : IUserInfo {
    public object ID { get; set; }

    public string PrimaryId => ID?.ToString();

    public string Login { get; set; }

    public IEnumerable<string> Roles { get; set; } = new string[0];
  }
}
