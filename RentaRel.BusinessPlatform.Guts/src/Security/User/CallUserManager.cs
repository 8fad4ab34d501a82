using System;

namespace RentaRel.BusinessPlatform.Guts.Security.User {
  /// <summary>
  /// Keeps the user a piece of work runs as on the thread doing it (a service call, a task of the workflow runtime).
  /// </summary>
  public sealed class CallUserManager : IUserManager {
    [ThreadStatic]
    private static IUserInfo Sm_user;

    public IUserInfo GetCurrentUserInfo() => Sm_user;

    public void EstablishUserInfo(IUserInfo a_userInfo) => Sm_user = a_userInfo;
  }
}
