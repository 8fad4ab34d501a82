/*
 * Exercises edge rules of the relying application's sign-on through the shared test site. It
 * covers how forwarded proxy headers shape the addresses in the sign-on request, the refusal of an
 * expired or empty response, and a request builder left without request text. It also covers the
 * change-unit handler taking the token from the request's user, and UserInfo defaults without
 * configuration. A second class uses a differently configured site to show a bad reader setting
 * being refused and log-out staying put. Browser.Run executes a delegate inside a request and
 * returns the delegate's string as the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Binding.Post;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Protocol;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Utils;
using RentaRel.Tests.VipCommunication;
using Xunit;

namespace RentaRel.Tests.VipImpl
{
  /// <summary>
  /// One VipSite instance is shared by every class in this collection.
  /// </summary>
  [Collection(VipSiteCollection.NAME)]
  public class SignOnRuleTests
  {
    private readonly VipSite m_site;

    public SignOnRuleTests(VipSite a_site)
    {
      m_site = a_site;
    }

    /// <summary>
    /// With https and only port 443, the address uses the default host and no port. A host with no
    /// port gets :80 even under https. With no scheme it falls back to http and keeps 8080. With
    /// https forwarded the form posts to the https sign-on address, otherwise to the configured
    /// one.
    /// </summary>
    [Theory]
    [InlineData("https", null, "443", "https://127.0.0.1/app/VIP.SignOn", "https://idp.test/vip/SignOn.ashx")]
    [InlineData("https", "rp.example", null, "https://rp.example:80/app/VIP.SignOn", "https://idp.test/vip/SignOn.ashx")]
    [InlineData(null, "rp.example", "8080", "http://rp.example:8080/app/VIP.SignOn", VipSite.IDENTITY_PROVIDER_URL)]
    public void SignOnRequest_NamesTheAddressTheProxyForwards(string a_proto, string a_host, string a_port, string a_appUrl, string a_action)
    {
      // Null values are dropped, so a case sends only the headers it names.
      var headers = new Dictionary<string, string> { { "X-Forwarded-Proto", a_proto }, { "X-Forwarded-Host", a_host }, { "X-Forwarded-Port", a_port } }
        .Where(a_h => a_h.Value != null).ToDictionary(a_h => a_h.Key, a_h => a_h.Value);

      SiteResponse response = new Browser(m_site).Get("VIP.SignOn", headers);

      Assert.Equal(a_action, response.FormAction);
      var request = new XmlDocument();
      request.LoadXml(response.PostedFields["SAMLRequest"]);
      Assert.Equal(a_appUrl, request.SelectSingleNode("/RequestToken/AppUrl").InnerText);
    }

    /// <summary>
    /// The first case carries Roles=EMPTY but expired an hour ago; the second is in time but
    /// carries only a claim named EMPTY.
    /// </summary>
    [Theory]
    [InlineData(-2, -1, "Roles", "Token is not valid.")]
    [InlineData(-1, 1, "EMPTY", "Token does not exist or is empty.")]
    public void Response_OutsideItsTimeOrEmpty_IsRefused(int a_fromHours, int a_toHours, string a_claim, string a_message)
    {
      var browser = new Browser(m_site);
      string token = IdentityProviderToken.Create(m_site.IdentityProviderCertificate.Key, DateTime.UtcNow.AddHours(a_fromHours), DateTime.UtcNow.AddHours(a_toHours),
                                                  new[] { a_claim, "EMPTY" });

      SiteResponse response = browser.PostBinding("VIP.SignOn", new Dictionary<string, string> { { "SAMLResponse", token } });

      Assert.Equal(500, response.Status);
      Assert.Contains(a_message, response.Body);
      // A refused response must leave no user in the session.
      Assert.Equal("none", browser.Get("WhoAmI.test").Lines["sessionUser"]);
    }

    [Fact]
    public void SignOnRequest_WithoutARequestText_IsRefused()
    {
      SiteResponse response = new Browser(m_site).Run((a_context, a_argument) =>
      {
        try
        {
          // The protocol returns null for the request text, so Send must throw
          // InvalidOperationException, whose message becomes the body.
          new SAMLPostRequestBuilder(new NoRequestProtocol(), null, "http://127.0.0.1/app/VIP.SignOn").Send(a_context);
          return "sent";
        }
        catch(InvalidOperationException exception)
        {
          return exception.Message;
        }
      });

      Assert.Equal("The SAMLRequest must be set before the request is sent to the identity provider.", response.Body);
    }

    private class NoRequestProtocol : IProtocolGenerate
    {
      public string GetRequest(RequestSecurityToken a_requestSecurityToken) => null;
    }

    [Fact]
    public void ChangeUnit_TakesTheTokenOfTheRequestsUserWhenTheSessionHasNone()
    {
      // The fresh browser has no signed-on session, so ChangeUnit can only take the token from the
      // context's user, which carries the "<token/>" argument.
      SiteResponse response = new Browser(m_site).Run((a_context, a_token) =>
      {
        a_context.User = new UserInfoFull(new MockIdentity(), new List<AttributeClaim>(), a_token);
        new ChangeUnit().ProcessRequest(a_context);
        return string.Empty;
      }, "<token/>");

      Assert.Equal("<token/>", response.PostedFields["TokenContent"]);
    }

    [Fact]
    public void UserInfo_WithoutConfiguration_ReadsClaimsWithTheDefaultReaders()
    {
      // Claim values are Key|value pairs; an empty value after the bar is read as a null date.
      var user = new UserInfo(new MockIdentity(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1), new List<AttributeClaim>
      {
        new AttributeClaim("AccountInfo", new[] { "Id|5", "Name|anowak", "Surname|Nowak", "PasswordExpirationDate|", "SystemName|Kadry" })
      });
      user.Init();

      Assert.True(user.IsValid);
      // With no Roles claim the roles are a single empty string, and even that is not a role the
      // user is in.
      Assert.False(user.IsInRole(""));
      Assert.Equal(new[] { "" }, user.Roles);
      Assert.Equal("anowak", user.AccountInfo.Name);
      Assert.Equal("Nowak", user.AccountInfo.UserAccount.Surname);
      Assert.Null(user.AccountInfo.UserAccount.PasswordExpirationDate);
      Assert.Equal("Kadry", user.AccountInfo.SystemAccount.SystemName);
      // No unit claim is given, so the unit id stays at 0.
      Assert.Equal(0, user.UnitInfo.Id);
    }
  }

  [Collection(OtherwiseConfiguredVipSiteCollection.NAME)]
  public class OtherwiseConfiguredSignOnTests
  {
    private readonly OtherwiseConfiguredVipSite m_site;

    public OtherwiseConfiguredSignOnTests(OtherwiseConfiguredVipSite a_site)
    {
      m_site = a_site;
    }

    [Fact]
    public void Response_WithAReaderNamedWithoutItsAssembly_IsRefused()
    {
      var browser = new Browser(m_site);

      // This site's configuration names a claim reader without its assembly, so even a correctly
      // signed token is refused.
      SiteResponse response = browser.PostBinding("VIP.SignOn", new Dictionary<string, string> { { "SAMLResponse", m_site.SignedToken(VipSite.USER_CLAIMS) } });

      Assert.Equal(500, response.Status);
      Assert.Contains("Wrong configuration for role service.", response.Body);
    }

    [Fact]
    public void LogOut_WithoutALogOutPage_StaysUnlessForced()
    {
      // Without a configured log-out page and without forcing, log-out answers 200 with no
      // redirect.
      SiteResponse response = new Browser(m_site).Get("VIP.LogOut");

      Assert.Equal(200, response.Status);
      Assert.Null(response.Location);
    }
  }
}
