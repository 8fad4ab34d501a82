/*
 * Signs out through the admin pages and follows the log-out redirect. It then checks that the home
 * page sends the browser back to sign-on instead of showing the administrator.
 */
using RentaRel.Tests.VipImpl;
using Xunit;

namespace RentaRel.Tests.IdentityProviderSite
{
  public class SignOutTests
  {
    [Fact]
    public void SigningOutEndsTheSessionAndTheAdminPagesAskForLogOnAgain()
    {
      using (var browser = new AdminBrowser())
      {
        Assert.EndsWith("/VIP.LogOut", browser.Get("SignOut.aspx").Location);
        browser.Get("VIP.LogOut");

        SiteResponse home = browser.Get("Default.aspx");

        Assert.EndsWith("/VIP.SignOn", home.Location);
        Assert.DoesNotContain("VIP Administrator", home.Body);
      }
    }
  }
}
