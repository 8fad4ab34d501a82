namespace RentaRel.Framework.Authorization.Interfaces
{
  /// <summary>
  /// The sign-in manager of the request, as components outside the web site resolve it.
  /// </summary>
  public interface ISignInManager<TUser> where TUser : class
  {
  }
}
