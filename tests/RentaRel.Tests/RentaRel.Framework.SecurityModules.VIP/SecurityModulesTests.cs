/*
 * Drives a Browser against the shared VipSite fixture and checks that the security modules put the
 * signed-on user on both the request context and the thread, leave an anonymous request its own
 * user, and answer a security exception with a redirect.
 */
using System.Collections.Generic;
using RentaRel.Tests.VipImpl;
using Xunit;

namespace RentaRel.Tests.SecurityModulesVIP
{
  [Collection(VipSiteCollection.NAME)]
  public class SecurityModulesTests
  {
    private readonly VipSite m_site;

    public SecurityModulesTests(VipSite a_site)
    {
      m_site = a_site;
    }

    [Fact]
    public void ThreadAuthentication_PutsTheSignedOnUserOnRequestAndThread_OrKeepsTheRequestsOwn()
    {
      // One Browser serves all three calls, so the second WhoAmI.test read sees whatever session
      // the sign-on post left behind.
      var browser = new Browser(m_site);
      Dictionary<string, string> anonymous = browser.Get("WhoAmI.test").Lines;
      browser.PostBinding("VIP.SignOn", new Dictionary<string, string> { { "SAMLResponse", m_site.SignedToken(VipSite.USER_CLAIMS) } });

      Dictionary<string, string> signedOn = browser.Get("WhoAmI.test").Lines;

      Assert.Equal("none", anonymous["sessionUser"]);
      Assert.Equal("True", anonymous["threadIsRequestUser"]);
      Assert.Equal("True", signedOn["threadIsSessionUser"]);
      Assert.Equal("True", signedOn["contextIsSessionUser"]);
      Assert.Equal("True", signedOn["threadInRoleA"]);
    }

    [Fact]
    public void SecurityException_IsRedirectedToTheRightUnavailablePage()
    {
      SiteResponse response = new Browser(m_site).Get("Secured.test");

      Assert.Equal(302, response.Status);
      Assert.Equal("/app/Pages/RightUnavailable.aspx", response.Location);
    }
  }
}
