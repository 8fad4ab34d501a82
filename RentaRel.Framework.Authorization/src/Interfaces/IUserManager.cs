namespace RentaRel.Framework.Authorization.Interfaces
{
  /// <summary>
  /// The user manager of the request, as components outside the web site resolve it.
  /// </summary>
  public interface IUserManager<TUser> where TUser : class
  {
  }
}
