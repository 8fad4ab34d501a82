using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Web;

namespace RentaRel.Framework.Authorization.Providers.Base
{
  /// <summary>
  /// The signed-in user as the framework sees it: roles (with the provider each comes from, held as the role claim's
  /// issuer), rights (claims of type <see cref="RIGHT_CLAIM_TYPE"/>), the user's provider and the common-password flag.
  /// </summary>
  public class BaseIdentityPrincipal : IPrincipal
  {
    #region Constants
    public const string RIGHT_CLAIM_TYPE = "RentaRel.Right";
    public const string USER_PROVIDER_CLAIM_TYPE = "RentaRel.UserProvider";
    public const string HAS_COMMON_PASSWORD_CLAIM_TYPE = "RentaRel.HasCommonPassword";
    #endregion

    private readonly IPrincipal m_principal;

    /// <summary>
    /// Wraps a principal; null stands for an anonymous user, and a wrapper is unwrapped (controllers expose
    /// their user already wrapped).
    /// </summary>
    public BaseIdentityPrincipal(IPrincipal a_principal)
    {
      m_principal = (a_principal as BaseIdentityPrincipal)?.m_principal ?? a_principal ?? new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
    }

    /// <summary>
    /// The user of the current request, or of the current thread outside a request.
    /// </summary>
    public static BaseIdentityPrincipal Current => new BaseIdentityPrincipal(HttpContext.Current != null ? HttpContext.Current.User : Thread.CurrentPrincipal);

    #region IPrincipal
    public IIdentity Identity => m_principal.Identity;

    public bool IsInRole(string a_role) => m_principal.IsInRole(a_role);
    #endregion

    public string Name => Identity?.Name;

    /// <summary>
    /// The name the user is shown by: the user name.
    /// </summary>
    public string DisplayName => Name;

    /// <summary>
    /// Whether the user can change the password here: only identities made from a password store account (by
    /// <see cref="BaseIdentityClaimsFactory"/>), not Windows or federated sign-ins.
    /// </summary>
    public bool ChangePasswordIsSupported =>
      FindFirst(BaseIdentityClaimsFactory.IDENTITY_FACTORY_THUMBPRINT_CLAIM_TYPE)?.Value == BaseIdentityClaimsFactory.IdentityFactoryThumbprint;

    /// <summary>
    /// The provider the user's account comes from, or null.
    /// </summary>
    public string UserProvider => FindFirst(USER_PROVIDER_CLAIM_TYPE)?.Value;

    public bool HasCommonPassword => bool.TryParse(FindFirst(HAS_COMMON_PASSWORD_CLAIM_TYPE)?.Value, out var value) && value;

    /// <summary>
    /// Names of the user's roles.
    /// </summary>
    public string[] Roles => RoleClaims.Select(a_claim => a_claim.Value).ToArray();

    /// <summary>
    /// The roles for display: "Name [Provider]", or the bare name of a role without a provider.
    /// </summary>
    public IEnumerable<string> FormattedRoles =>
      RoleClaims.Select(a_claim => GetRoleProvider(a_claim) == null ? a_claim.Value : $"{a_claim.Value} [{GetRoleProvider(a_claim)}]");

    /// <summary>
    /// The roles keyed by their provider (an empty key for a role without one).
    /// </summary>
    public NameValueCollection RolesWithProvider
    {
      get
      {
        var roles = new NameValueCollection();
        foreach (var claim in RoleClaims)
          roles.Add(GetRoleProvider(claim) ?? string.Empty, claim.Value);
        return roles;
      }
    }

    /// <summary>
    /// Whether the user holds every one of the rights.
    /// </summary>
    public bool HasRights(params string[] a_rights)
    {
      if (a_rights == null)
        throw new ArgumentNullException(nameof(a_rights));
      var held = new HashSet<string>(Claims.Where(a_claim => a_claim.Type == RIGHT_CLAIM_TYPE).Select(a_claim => a_claim.Value), StringComparer.Ordinal);
      return a_rights.All(held.Contains);
    }

    #region Private members
    private IEnumerable<Claim> Claims => (m_principal as ClaimsPrincipal)?.Claims ?? Enumerable.Empty<Claim>();

    private IEnumerable<Claim> RoleClaims =>
      (m_principal as ClaimsPrincipal)?.Identities.SelectMany(a_identity => a_identity.FindAll(a_identity.RoleClaimType)) ?? Enumerable.Empty<Claim>();

    private Claim FindFirst(string a_type) => Claims.FirstOrDefault(a_claim => a_claim.Type == a_type);

    private static string GetRoleProvider(Claim a_claim) => a_claim.Issuer == ClaimsIdentity.DefaultIssuer ? null : a_claim.Issuer;
    #endregion
  }
}
