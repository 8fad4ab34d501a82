/*
 * Walks the normal sign-on path end to end: the signed request page, and acceptance of a signed
 * response into the session and role checks. It also covers the redirect without relay state,
 * refusal of an altered response, the change-unit post and log-out. SignedOnBrowser performs the
 * sign-on that later tests start from, and WhoAmI.test reports who the site sees as the current
 * user, read back as keyed lines.
 */
using System.Collections.Generic;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace RentaRel.Tests.VipImpl
{
  /// <summary>
  /// The sign-on of a relying application, from the browser's first request to log-out, with the
  /// test answering for the identity provider.
  /// </summary>
  [Collection(VipSiteCollection.NAME)]
  public class SignOnTests
  {
    private readonly VipSite m_site;

    public SignOnTests(VipSite a_site)
    {
      m_site = a_site;
    }

    [Fact]
    public void SignOnRequest_IsSignedAndPostedToTheConfiguredIdentityProvider()
    {
      SiteResponse response = new Browser(m_site).Get("VIP.SignOn");

      Assert.Equal(VipSite.IDENTITY_PROVIDER_URL, response.FormAction);
      // The page is a form carrying the fields below, with a notice for browsers without
      // JavaScript.
      Assert.Contains("Since your browser does not support JavaScript", response.Body);
      Dictionary<string, string> fields = response.PostedFields;
      Assert.Equal(VipSite.FIRST_PAGE, fields["RelayState"]);
      var request = new XmlDocument();
      request.LoadXml(fields["SAMLRequest"]);
      // The request names the sign-on address on the default host and port, and repeats the relay
      // state inside the signed XML.
      Assert.Equal("http://127.0.0.1/app/VIP.SignOn", request.SelectSingleNode("/RequestToken/AppUrl").InnerText);
      Assert.Equal(VipSite.FIRST_PAGE, request.SelectSingleNode("/RequestToken/RelayState").InnerText);
      var signature = new SignedXml(request);
      signature.LoadXml((XmlElement)request.GetElementsByTagName("Signature")[0]);
      // The second argument limits the check to the signature value, so the test certificate needs
      // no trusted chain.
      Assert.True(signature.CheckSignature(m_site.RequestCertificate.PublicCertificate, true));
    }

    [Fact]
    public void SignedResponse_BecomesTheCurrentUserOfSessionProviderRequestAndThread()
    {
      var browser = new Browser(m_site);
      string token = m_site.SignedToken(VipSite.USER_CLAIMS);

      // After a valid response the page posts on to the relay state.
      SiteResponse response = browser.PostBinding("VIP.SignOn", new Dictionary<string, string> { { "SAMLResponse", token }, { "RelayState", VipSite.FIRST_PAGE } });

      Assert.Equal(VipSite.FIRST_PAGE, response.FormAction);
      Dictionary<string, string> user = browser.Get("WhoAmI.test").Lines;
      // The factory and the provider must both hold the very user object stored in the session.
      Assert.Equal("UserInfoFull", user["sessionUser"]);
      Assert.Equal("True", user["factoryIsSessionUser"]);
      Assert.Equal("True", user["providerIsSessionUser"]);
      Assert.Equal("True", user["isValid"]);
      Assert.Equal("True", user["inRoleB"]);
      Assert.Equal("False", user["inRoleX"]);
      // Account, unit and user details come back as '|'-joined fields taken from the token's
      // claims.
      Assert.Equal("7|jkowalski|Gdańsk", user["account"]);
      Assert.Equal("12|Centrala|C1|3f2504e0-4f89-11d3-9a0c-0305e82c3301", user["unit"]);
      Assert.Equal("3", user["profile"]);
      Assert.Equal("7|jkowalski|Jan|Kowalski", user["userInfo"]);
    }

    [Fact]
    public void SignedResponseWithoutRelayState_GoesToTheApplicationsRoot()
    {
      var browser = new Browser(m_site);

      SiteResponse response = browser.PostBinding("VIP.SignOn", new Dictionary<string, string> { { "SAMLResponse", m_site.SignedToken(VipSite.USER_CLAIMS) } });

      // Without RelayState the target is the application root, written without a trailing slash.
      Assert.Equal("/app", response.FormAction);
    }

    [Fact]
    public void ChangedResponse_IsRefusedAndNobodySignsOn()
    {
      var browser = new Browser(m_site);
      // Raising a role value breaks the signature over the token.
      string token = m_site.SignedToken(VipSite.USER_CLAIMS).Replace("ROLE_B", "ROLE_ADMIN");

      SiteResponse response = browser.PostBinding("VIP.SignOn", new Dictionary<string, string> { { "SAMLResponse", token }, { "RelayState", VipSite.FIRST_PAGE } });

      Assert.Equal(500, response.Status);
      Assert.Contains("Token signature is incorrect", response.Body);
      Assert.Equal("none", browser.Get("WhoAmI.test").Lines["sessionUser"]);
    }

    [Fact]
    public void ChangeUnit_PostsTheUsersTokenToTheIdentityProvider()
    {
      var browser = SignedOnBrowser(out string token);

      SiteResponse response = browser.Get("VIP.ChangeUnit");

      Assert.Equal(VipSite.IDENTITY_PROVIDER_URL, response.FormAction);
      Dictionary<string, string> fields = response.PostedFields;
      Assert.Equal("CHANGE_UNIT", fields["REDIRECT_MODE"]);
      Assert.Equal(VipSite.LOG_ON_URL, fields["IdentityUrl"]);
      Assert.Equal(token, fields["TokenContent"]);
      // Here the relay state is the root with a trailing slash, unlike the sign-on redirect.
      Assert.Equal("/app/", fields["RelayState"]);
    }

    [Fact]
    public void LogOut_ForgetsTheUserAndForcesTheFirstPage()
    {
      var browser = SignedOnBrowser(out _);

      SiteResponse response = browser.Get("VIP.LogOut");

      // Unlike the site without a log-out page, this one redirects with 302.
      Assert.Equal(302, response.Status);
      Assert.Equal(VipSite.FIRST_PAGE, response.Location);
      Assert.Equal("none", browser.Get("WhoAmI.test").Lines["sessionUser"]);
    }

    /// <summary>
    /// The browser keeps the session of the sign-on, and the token is handed back so callers can
    /// compare what gets posted.
    /// </summary>
    private Browser SignedOnBrowser(out string a_token)
    {
      var browser = new Browser(m_site);
      a_token = m_site.SignedToken(VipSite.USER_CLAIMS);
      browser.PostBinding("VIP.SignOn", new Dictionary<string, string> { { "SAMLResponse", a_token }, { "RelayState", VipSite.FIRST_PAGE } });
      return browser;
    }
  }
}
