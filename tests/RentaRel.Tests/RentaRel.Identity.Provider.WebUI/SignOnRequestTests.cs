using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web;
using Xunit;

namespace RentaRel.Tests.IdentityProviderSite
{
  /// <summary>
  /// SignOn.ashx checks a posted SAMLRequest against the embedded SAMLRequest.xsd before reading it.
  /// </summary>
  public class SignOnRequestTests
  {
    [Fact]
    public void ARequestOutsideTheSchemaIsRefusedAsWrongFormat()
    {
      var handler = new SignOn();
      Assert.True(handler.ValidateRequest("<RequestToken><AppUrl>http://127.0.0.1/app/</AppUrl><RelayState>/</RelayState></RequestToken>"));

      Assert.False(handler.ValidateRequest("<RequestToken><RelayState>/</RelayState><Extra /></RequestToken>"));
      Assert.Equal("02", handler.ErrorCode);
    }
  }
}
