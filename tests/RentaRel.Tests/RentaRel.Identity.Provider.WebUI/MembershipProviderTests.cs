/*
 * Checks the identity provider's membership provider against a real account. The constructor
 * creates, activates and gives a password to an account with a unique login, all inside one scoped
 * data context. Dispose removes that account's logging, history, version and account rows. Each
 * test builds a fresh provider through Provider, which sets a current HttpContext and then creates
 * the internal provider type by reflection. ValidateUser runs the provider's sign-in, and on
 * failure the raised message is read back from MessageCodeMechanism.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using Account.ServiceLayer;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders.Impl.Web;
using RentaRel.Framework.Data;
using RentaRel.Framework.UserMessages.MessageContainer;
using RentaRel.Tests.Account;
using Xunit;

namespace RentaRel.Tests.IdentityProviderSite
{
  /// <summary>
  /// The identity provider's membership provider (web.config &lt;membership&gt;) over the in-process
  /// AuthenticateService, on PostgreSQL.
  /// </summary>
  public class MembershipProviderTests : IDisposable
  {
    private const string PASSWORD = "Zielony-Kot-2024!";
    /// <summary>
    /// The random ten-character suffix keeps each test's account apart from other tests and from
    /// earlier runs.
    /// </summary>
    private readonly string m_login = "mp-" + Guid.NewGuid().ToString("N").Substring(0, 10);

    public MembershipProviderTests()
    {
      VipBackEnd.EnsureReady();
      // Registers the web implementation of the message container loader before any account
      // service runs.
      ObjectBuilder.RegisterType<IMessageCodeContainerLoader, MessageCodeContainerLoaderWeb>();
      using (SimpleDataContextManager.CreateScoped())
      {
        var users = ObjectBuilder.GetInstance<IUserAccountServiceLayer>();
        var id = users.CreateNewAccount(m_login, "Nowak", "Jan", "P-" + m_login, "S-" + m_login, "Kraków", "30-001", "Długa", "1", "123", "jan@example.com").Id;
        users.ActivateAccount(id);
        // The password is valid for thirty days from now, so it has not expired when the tests
        // sign in.
        ObjectBuilder.GetInstance<IPasswordAuthenticationServiceLayer>().AddPasswordAuthentication(id, PASSWORD, DateTime.Now.AddDays(30));
      }
    }

    public void Dispose()
    {
      // Rows are deleted in dependency order: logging and history first, then versions pointing at
      // the account, and the account itself last.
      VipBackEnd.Execute("DELETE FROM AccountLogging WHERE LOG_LOGIN = @p0", m_login);
      VipBackEnd.Execute("DELETE FROM HistoryItem WHERE HI_OBJECT_ID IN (SELECT ACC_ID FROM Account WHERE ACC_NAME = @p0)", m_login);
      VipBackEnd.Execute("DELETE FROM AccountVersion WHERE VER_PARENT_ID IN (SELECT ACC_ID FROM Account WHERE ACC_NAME = @p0)", m_login);
      VipBackEnd.Execute("DELETE FROM Account WHERE ACC_NAME = @p0", m_login);
    }

    /// <summary>The provider as web.config declares it, without the optional applicationName.</summary>
    private static MembershipProvider Provider()
    {
      // A new HttpContext with a dummy request and a response that discards output is made
      // current, because the provider is built here outside any real request.
      HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
      // The provider class is looked up by its full name in the assembly that holds
      // AuthenticateService. It is then created with non-public constructors allowed.
      var type = typeof(global::Account.Services.AuthenticateService).Assembly.GetType("RentaRel.Identity.Provider.WebUI.MAIS.Providers.InternalVIPMembershipProvider");
      var provider = (MembershipProvider)Activator.CreateInstance(type, true);
      provider.Initialize("VipMembershipProvider", new NameValueCollection
      {
        { "authenticationEndpointName", "AuthenticateService" },
        { "accountEndpointName", "AccountService" },
        { "profileEndpointName", "ProfileService" },
      });
      return provider;
    }

    [Fact]
    public void SignsInWithTheRightPassword()
    {
      Assert.True(Provider().ValidateUser(m_login, PASSWORD));
    }

    [Fact]
    public void RefusesAWrongPasswordWithItsMessage()
    {
      var provider = Provider();
      Assert.False(provider.ValidateUser(m_login, "wrong-password"));
      // Single also asserts that the failed sign-in raised exactly one message.
      Assert.Equal("Invalid login or password.", MessageCodeMechanism.CurrentMessages.Single());
    }
  }
}
