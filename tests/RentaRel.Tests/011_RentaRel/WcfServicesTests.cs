using System;
using System.Linq;
using System.ServiceModel;
using Account.Services;
using Account.Services.Contracts.AccountService;
using Account.Services.Contracts.AuthenticateService;
using Application.Services;
using Application.Services.FaultContracts;
using RentaRel.Tests.Account;
using Xunit;

namespace RentaRel.Tests.IdentityProviderSite
{
  /// <summary>
  /// The identity provider's WCF services through their clients, on PostgreSQL with the shipped schema and first
  /// administrator.
  /// </summary>
  public class WcfServicesTests : IClassFixture<WcfServicesSite>
  {
    private readonly WcfServicesSite m_site;
    private readonly int m_vipId;

    public WcfServicesTests(WcfServicesSite a_site)
    {
      m_site = a_site;
      m_vipId = (int)VipBackEnd.Scalar("SELECT APP_ID FROM RoleModuleApplication WHERE APP_NAME = 'VIP'");
    }

    [Fact]
    public void TheApplicationAndTheAdministratorAreFoundAndTheAdministratorAuthenticated()
    {
      Assert.Equal(m_vipId, m_site.Client<IApplicationServicesContract>("ApplicationServices").GetApplication(new GetApplicationRequest { Name = "VIP" }).Application.Id);
      Assert.Equal("Administrator", m_site.Client<IAccountService>("AccountService").GetAccount(new GetAccountRequest { AccountName = "admin" }).Account.Surname);
      Assert.True(m_site.Client<IAuthenticateService>("AuthenticateService")
                        .Authenticate(new AuthenticateRequest { Login = "admin", Password = "Vip-admin-1", ApplicationId = m_vipId }).Success);
    }

    [Fact]
    public void AnUnknownApplicationComesBackAsTheServiceFault()
    {
      var fault = Assert.Throws<FaultException<ApplicationServicesFault>>(() =>
        m_site.Client<IApplicationServicesContract>("ApplicationServices").GetApplication(new GetApplicationRequest { Name = "no-such-app" }));
      Assert.Contains("no-such-app", fault.Detail.Message);
    }

    [Fact]
    public void AWrongProviderPasswordIsRefused()
    {
      Assert.ThrowsAny<CommunicationException>(() =>
        m_site.Client<IApplicationServicesContract>("ApplicationServices", "wrong").GetApplication(new GetApplicationRequest { Name = "VIP" }));
    }
  }
}
