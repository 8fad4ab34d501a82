/*
 * Checks the identity provider's token handling. A token built here and signed with a test
 * certificate's key must validate against that certificate's .cer file. It must fail once altered
 * or once signed by another key, and must raise an error when an extra assertion is inserted. It
 * must also parse into its validity, issuer and claims. Each test gets a fresh temporary directory
 * holding the certificate file, and Dispose removes it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.TokenParser.Response;
using RentaRel.Framework.AuthorizationProviders.VipCommunication.Web.Validation.Certificate;
using Xunit;

namespace RentaRel.Tests.VipCommunication
{
  public class TokenValidatorTests : IDisposable
  {
    /// <summary>
    /// Static, so one key pair serves every test of the class; only its public certificate is
    /// written to disk.
    /// </summary>
    private static readonly TestCertificate Sm_identityProvider = new TestCertificate("identity-provider");
    /// <summary>
    /// Unique per instance; xUnit builds a new instance for each test, so tests never share the
    /// certificate file.
    /// </summary>
    private readonly string m_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vip022-" + Guid.NewGuid().ToString("N"))).FullName;
    private readonly string m_cerPath;

    public TokenValidatorTests()
    {
      m_cerPath = Sm_identityProvider.WriteCer(m_dir, "idp.cer");
    }

    public void Dispose()
    {
      Directory.Delete(m_dir, true);
    }

    /// <summary>
    /// Valid from an hour ago to an hour ahead, so the window always includes the moment of
    /// validation; each claim array is a name followed by its values.
    /// </summary>
    private static string Token(RSA a_key) =>
      IdentityProviderToken.Create(a_key, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1), new[] { "Roles", "ROLE_A", "ROLE_B" });

    [Fact]
    public void ValidateToken_AcceptsTheSignedToken_AndRejectsAChangedOne()
    {
      string token = Token(Sm_identityProvider.Key);

      Assert.True(TokenValidator.ValidateToken(token, m_cerPath));
      // Swapping one role value alters the signed content, so the same certificate must now refuse
      // the token.
      Assert.False(TokenValidator.ValidateToken(token.Replace("ROLE_B", "ROLE_C"), m_cerPath));
    }

    [Fact]
    public void ValidateToken_RejectsATokenSignedWithAnotherKey()
    {
      Assert.False(TokenValidator.ValidateToken(Token(new RSACryptoServiceProvider(2048)), m_cerPath));
    }

    [Fact]
    public void ValidateToken_RefusesToResolveTheSignedAssertionWhenASecondAssertionIsSlippedIn()
    {
      string token = Token(Sm_identityProvider.Key);
      // The extra assertion sits after the signed one, and the validator is expected to throw
      // rather than return false.
      string wrapped = token.Replace("</RequestedSecurityToken>",
                                     "</RequestedSecurityToken><saml:Assertion xmlns:saml=\"urn:oasis:names:tc:SAML:1.0:assertion\" AssertionID=\"_other\" />");

      Assert.ThrowsAny<CryptographicException>(() => TokenValidator.ValidateToken(wrapped, m_cerPath));
    }

    [Fact]
    public void SecurityToken_ReadsTheValidityIssuerAndEveryValueOfAClaim()
    {
      DateTime from = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
      string token = IdentityProviderToken.Create(Sm_identityProvider.Key, from, from.AddHours(2), new[] { "Roles", "ROLE_A", "ROLE_B" }, new[] { "CurrentProfile", "Id|3" });

      SecurityToken parsed = SecurityToken.CreateRequestedSecurityToken(token);

      // Compared in UTC so the check does not depend on the kind of DateTime the parser returns.
      Assert.Equal(from, parsed.ValidFrom.Value.ToUniversalTime());
      Assert.Equal(from.AddHours(2), parsed.ValidTo.Value.ToUniversalTime());
      Assert.Equal("VIP", parsed.IssuedBy);
      Assert.Equal(new[] { "ROLE_A", "ROLE_B" }, parsed.Claims.GetValues("Roles"));
      Assert.Equal("Id|3", parsed.Claims["CurrentProfile"]);
      Assert.Same(token, parsed.TokenContent);
    }
  }
}
