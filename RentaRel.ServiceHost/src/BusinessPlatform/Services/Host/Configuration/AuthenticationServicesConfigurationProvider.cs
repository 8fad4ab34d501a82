/*
 * Supplies fixed authentication settings to the server through IAuthenticationConfiguration:
 * simple login errors off, empty passwords allowed, and a password-expiry warning value of 5.
 */
using System.ComponentModel.Composition;

using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.Authorization.Configuration;

namespace RentaRel.BusinessPlatform.Services.Host.Configuration
{
  [PlatformConfigMetadata(PlatformElementType.Server, typeof(IAuthenticationConfiguration))]
  internal sealed class AuthenticationServicesConfigurationProvider : IAuthenticationConfiguration
  {
    /// <summary>
    /// Each value here is a constant, so changing one needs a rebuild.
    /// </summary>
    public bool ShowSimpleLoginError
    {
      get { return false; }
    }

    public int InformUserExpirePassTime
    {
      get { return 5; }
    }

    public bool AllowEmptyPassword
    {
      get { return true; }
    }
  }
}
