using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using RentaRel.Framework.Authorization.Interfaces;

namespace RentaRel.Framework.Authorization.Providers.Base
{
  /// <summary>
  /// Signs the framework's users in with the request's user manager.
  /// </summary>
  public class BaseIdentitySignInManager : SignInManager<BaseIdentityUser, string>, ISignInManager<BaseIdentityUser>
  {
    public BaseIdentitySignInManager(UserManager<BaseIdentityUser, string> a_userManager, IAuthenticationManager a_authenticationManager)
      : base(a_userManager, a_authenticationManager)
    {
    }

    /// <summary>
    /// The manager of a request, over the user manager already made for it.
    /// </summary>
    public static SignInManager<BaseIdentityUser, string> Create(IdentityFactoryOptions<SignInManager<BaseIdentityUser, string>> a_options, IOwinContext a_context)
    {
      return new BaseIdentitySignInManager(a_context.Get<UserManager<BaseIdentityUser>>(), a_context.Authentication);
    }
  }
}
