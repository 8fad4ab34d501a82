using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using RentaRel.Framework.Authorization.Interfaces;

namespace RentaRel.Framework.Authorization.Providers.Base
{
  /// <summary>
  /// The role manager of the framework's roles.
  /// </summary>
  public class BaseIdentityRoleManager : RoleManager<BaseIdentityRole>, IRoleManager<BaseIdentityUser, BaseIdentityRole>
  {
    public BaseIdentityRoleManager(IRoleStore<BaseIdentityRole, string> a_store) : base(a_store)
    {
    }

    /// <summary>
    /// The manager of a request, over the role store that the identity providers register.
    /// </summary>
    public static RoleManager<BaseIdentityRole> Create(IdentityFactoryOptions<RoleManager<BaseIdentityRole>> a_options, IOwinContext a_context)
    {
      return new BaseIdentityRoleManager(ObjectBuilder.GetInstance<IRoleStore<BaseIdentityRole, string>>());
    }
  }
}
