using Microsoft.AspNet.Identity;

namespace RentaRel.Framework.Authorization.Providers.Base
{
  /// <summary>
  /// A role as an identity provider's store hands it to ASP.NET Identity.
  /// </summary>
  public class BaseIdentityRole : IRole<string>
  {
    public string Id { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Name of the provider (store) the role comes from.
    /// </summary>
    public string RoleProvider { get; set; }
  }
}
