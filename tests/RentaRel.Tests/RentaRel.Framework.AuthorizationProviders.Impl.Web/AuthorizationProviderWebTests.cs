/*
 * Tests for the authorization provider, run inside a shared VipSite through Browser. Browser.Run
 * executes a delegate within one site request and returns the response. They check that log on,
 * log off and password change redirect to the configured addresses, that message codes added in
 * one request are gone in the next, and that the error page shows the details and logs the
 * exception with the signed-in account. A second class, on an otherwise configured site, checks
 * the short form of the error page.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.UserMessages.MessageContainer;
using RentaRel.Tests.VipImpl;
using Xunit;

namespace RentaRel.Tests.AuthorizationProvidersImplWeb
{
  /// <summary>
  /// The collection fixture shares one site across these tests.
  /// </summary>
  [Collection(VipSiteCollection.NAME)]
  public class AuthorizationProviderWebTests
  {
    private readonly VipSite m_site;

    public AuthorizationProviderWebTests(VipSite a_site)
    {
      m_site = a_site;
    }

    [Theory]
    [InlineData("LogOn", VipSite.LOG_ON_URL)]
    [InlineData("LogOff", "http://idp.test/vip/SignOut.aspx")]
    [InlineData("ChangePassword", "http://idp.test/vip/ChangePassword.aspx")]
    public void Actions_RedirectToTheConfiguredApplication(string a_action, string a_url)
    {
      // The action name arrives as the delegate's second argument and picks the provider call. The
      // returned empty body plays no part, since the test looks only at the redirect.
      SiteResponse response = new Browser(m_site).Run((a_context, a_name) =>
      {
        if(a_name == "LogOn")
        {
          AuthorizationProviderFactory.PerformLogOn();
        }
        else if(a_name == "LogOff")
        {
          AuthorizationProviderFactory.PerformLogOff();
        }
        else
        {
          AuthorizationProviderFactory.PerformChangePassword("jkowalski");
        }
        return string.Empty;
      }, a_action);

      // Each action must answer with a 302 whose Location is the configured address.
      Assert.Equal(302, response.Status);
      Assert.Equal(a_url, response.Location);
    }

    [Fact]
    public void MessageCodes_LastForTheRequestThatAddedThem()
    {
      var browser = new Browser(m_site);

      string first = browser.Run((a_context, a_argument) =>
      {
        MessageCodeMechanism.AddCode("-5");
        MessageCodeMechanism.AddMessage("Hasło wygasło");
        return MessageCodeMechanism.ContainsMessages + "|" + string.Join(",", MessageCodeMechanism.CurrentCodes) + "|" + MessageCodeMechanism.CurrentMessages.First();
      }).Body;
      // The same browser sends a second request. It must see no messages and zero codes, so codes
      // live only for the request that added them.
      string next = browser.Run((a_context, a_argument) => MessageCodeMechanism.ContainsMessages + "|" + MessageCodeMechanism.CurrentCodes.Count()).Body;

      Assert.Equal("True|-5|Hasło wygasło", first);
      Assert.Equal("False|0", next);
    }

    [Fact]
    public void ErrorPage_ShowsTheDetailsAndLogsTheExceptionWithTheUsersAccount()
    {
      var browser = new Browser(m_site);
      // Signs on first by posting a signed token with the user's claims, so the error is logged
      // against that account.
      browser.PostBinding("VIP.SignOn", new Dictionary<string, string> { { "SAMLResponse", m_site.SignedToken(VipSite.USER_CLAIMS) } });

      SiteResponse response = browser.Get("Error.test");

      Assert.Equal(200, response.Status);
      // The exception message's angle brackets appear HTML-escaped in the page.
      Assert.Contains("Nie można zapisać &lt;dokumentu&gt;", response.Body);
      Assert.Contains("Informacje techniczne", response.Body);
      // Takes the 36-character error id from the page. It must not be the empty Guid, and the log
      // line must carry the same id together with account 7.
      string id = System.Text.RegularExpressions.Regex.Match(response.Body, "Identyfikator błędu = ([0-9a-f-]{36})").Groups[1].Value;
      Assert.NotEqual(System.Guid.Empty.ToString(), id);
      Assert.Contains("Web|Exception ID: " + id + ", Account ID: 7,", m_site.Host.MemoryLog());
    }
  }

  [Collection(OtherwiseConfiguredVipSiteCollection.NAME)]
  public class OtherwiseConfiguredErrorPageTests
  {
    private readonly OtherwiseConfiguredVipSite m_site;

    public OtherwiseConfiguredErrorPageTests(OtherwiseConfiguredVipSite a_site)
    {
      m_site = a_site;
    }

    [Fact]
    public void ErrorPage_ByConfirmation_ShowsThePlainMessageAndWaitsToStoreTheReport()
    {
      // No sign-on here; with this configuration the page shows only the general help message.
      SiteResponse response = new Browser(m_site).Get("Error.test");

      Assert.Contains("W celu uzyskania pomocy skontaktuj się z administratorem aplikacji.", response.Body);
      Assert.DoesNotContain("Nie można zapisać", response.Body);
      // No exception id reaches the log, because this configuration holds the report back for
      // confirmation.
      Assert.DoesNotContain("Exception ID", m_site.Host.MemoryLog());
    }
  }
}
