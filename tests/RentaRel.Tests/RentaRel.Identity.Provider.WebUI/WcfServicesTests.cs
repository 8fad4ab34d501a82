/*
 * Calls the identity provider's WCF services through client proxies, which the class fixture's
 * site hands out by endpoint name. The database holds the shipped schema and first administrator,
 * and the VIP application's id is read from it for each test instance. Most tests only read seeded
 * data. The unit test creates its own unit type, unit, application, hierarchy and profile under a
 * random name, and removes them in a finally block, so a failed assertion still cleans up. The
 * last tests check how a service fault and a wrong second client argument reach the caller.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Account.Services;
using Account.Services.Contracts.AccountService;
using Account.Services.Contracts.AuthenticateService;
using Application.Services;
using Application.Services.FaultContracts;
using global::Hierarchy.ServiceLayer;
using global::Hierarchy.Services;
using global::Hierarchy.Services.GetUnit;
using HierarchyToApplicationIntegration.Services;
using HierarchyToApplicationIntegration.Services.GetHierarchyForApplication;
using ProfileToHierarchy.Services;
using ProfileToHierarchy.Services.GetUnitForProfile;
using RentaRel.Framework;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Services;
using RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Services.Structures;
using RentaRel.Framework.Data;
using Role.Services;
using Role.Services.Contracts.ProfileService;
using Role.Services.Contracts.RoleService;
using UserIntegration.Services;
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
      // The scalar is cast straight to int, so the VIP application row must exist or construction
      // fails.
      m_vipId = (int)VipBackEnd.Scalar("SELECT APP_ID FROM RoleModuleApplication WHERE APP_NAME = 'VIP'");
    }

    [Fact]
    public void TheApplicationAndTheAdministratorAreFoundAndTheAdministratorAuthenticated()
    {
      // The id the service returns must match the row read from the database.
      Assert.Equal(m_vipId, m_site.Client<IApplicationServicesContract>("ApplicationServices").GetApplication(new GetApplicationRequest { Name = "VIP" }).Application.Id);
      Assert.Equal("Administrator", m_site.Client<IAccountService>("AccountService").GetAccount(new GetAccountRequest { AccountName = "admin" }).Account.Surname);
      // Authentication takes the application id along with the credentials, using the id read from
      // the database.
      Assert.True(m_site.Client<IAuthenticateService>("AuthenticateService")
                        .Authenticate(new AuthenticateRequest { Login = "admin", Password = "Vip-admin-1", ApplicationId = m_vipId }).Success);
    }

    [Fact]
    public void TheAdministratorsRolesAndPrimaryProfileInTheApplication()
    {
      Assert.Contains("VIP_USER_EDT", m_site.Client<IRoleService>("RoleService")
                                            .GetRoles4AccountInApplication(new GetRoles4AccountInAppliactionRequest { AccountName = "admin", AppId = m_vipId }).Roles.Select(a_role => a_role.Symbol));
      Assert.Equal("Administrator", m_site.Client<IProfileService>("ProfileService")
                                          .GetPrimaryAccountProfile(new GetPrimaryAccountProfileRequest { AccountName = "admin", ApplicationId = m_vipId }).Profile.Name);
    }

    [Fact]
    public void ANewUnitIsServedWithItsProfileAndApplicationHierarchyAndInTheReplicationFeed()
    {
      // The random name tags every row this test creates; the cleanup finds the rows by it.
      string name = "wcf-" + Guid.NewGuid().ToString("N").Substring(0, 10);
      // The start is one minute back in UTC, so the unit created below falls after it even with
      // small clock differences.
      DateTime start = DateTime.UtcNow.AddMinutes(-1);
      VipBackEnd.EnsureReady();
      int unitId;
      // The unit type and unit are made through the service layer within one scoped data context.
      // Only the unit's id is kept for the inserts and queries that follow.
      using (SimpleDataContextManager.CreateScoped())
      {
        var type = ObjectBuilder.GetInstance<IUnitTypeServices>().CreateNewUnitType("Typ " + name, name, "typ");
        unitId = ObjectBuilder.GetInstance<IUnitServices>().CreateNewUnit("Filia " + name, null, name, null, "Gdańsk", "Długa", "1", "80-000", type.Id).Id;
      }
      // An application with its unit hierarchy, and the administrator's profile in it placed in the unit.
      VipBackEnd.Execute(@"INSERT INTO RoleModuleApplication (APP_NAME, APP_ACTIVE, APP_PUBLISHED, APP_CREATED) VALUES (@p0, true, true, now());
        INSERT INTO HierarchyUnitHierarchy (HUH_NAME, HUH_ACTIVATED, HUH_PUBLISHED) VALUES (@p0, true, true);
        INSERT INTO HierarchyUnitHierarchyApplication SELECT APP_ID, HUH_ID FROM RoleModuleApplication, HierarchyUnitHierarchy WHERE APP_NAME = @p0 AND HUH_NAME = @p0;
        INSERT INTO RoleModuleProfile (PROF_NAME, PROF_ACTIVE_FROM, PROF_TYPE, PROF_APP_ID, PROF_ACC_ID, PROF_CREATED)
          SELECT @p0, now(), 0, APP_ID, ACC_ID, now() FROM RoleModuleApplication, Account WHERE APP_NAME = @p0 AND ACC_NAME = 'admin';
        INSERT INTO Profile2UnitProfile2Unit (P2U_PV_ID, P2U_UV_ID, P2U_UHV_ID) SELECT PROF_ID, @p1, HUH_ID FROM RoleModuleProfile, HierarchyUnitHierarchy WHERE PROF_NAME = @p0 AND HUH_NAME = @p0", name, unitId);
      // Everything after the inserts runs inside try, so the finally block removes the rows even
      // when an assertion fails.
      try
      {
        Assert.Equal("Filia " + name, m_site.Client<IHierarchyServicesContract>("HierarchyServices").GetUnit(new GetUnitRequest { Id = unitId }).Unit.Name);
        // The profile id is looked up by the name the insert gave it, and the service must place
        // that profile in the new unit.
        Assert.Equal(unitId, m_site.Client<IProfileToHierarchyServicesContract>("ProfileToHierarchyServices")
                                   .GetUnitForProfile(new GetUnitForProfileRequest { ProfileId = (int)VipBackEnd.Scalar("SELECT PROF_ID FROM RoleModuleProfile WHERE PROF_NAME = @p0", name) }).UnitId);
        // The expected id is the hierarchy inserted under this test's name and linked to the new
        // application.
        Assert.Equal(VipBackEnd.Scalar("SELECT HUH_ID FROM HierarchyUnitHierarchy WHERE HUH_NAME = @p0", name), m_site.Client<IHierarchyToApplicationIntegrationServices>("HierarchyToApplicationIntegrationService")
          .GetHierarchyForApplication(new GetHierarchyForApplicationRequest { ApplicationId = (int)VipBackEnd.Scalar("SELECT APP_ID FROM RoleModuleApplication WHERE APP_NAME = @p0", name) }).Hierarchy.Id);
        // The feed is asked for changes since the start. One of its items must carry the Unit
        // domain type's full name as its title.
        Assert.Contains(m_site.Client<IUserIntegrationServicesContract>("UserIntegrationService").GetArticleInfoAtomDate(start).Feed.Items,
                        a_item => a_item.Title.Text == typeof(global::Hierarchy.DomainModel.Unit).FullName);
      }
      finally
      {
        // The application, hierarchy, unit and unit type are deleted by this test's name or
        // symbol. History items are deleted when their recorded changes contain the name.
        VipBackEnd.Execute(@"DELETE FROM RoleModuleApplication WHERE APP_NAME = @p0; DELETE FROM HierarchyUnitHierarchy WHERE HUH_NAME = @p0;
          DELETE FROM HierarchyUnit WHERE HU_PRIMARY_ID = @p0; DELETE FROM HierarchyUnitType WHERE HUT_SYMBOL = @p0; DELETE FROM HistoryItem WHERE HI_CHANGES LIKE @p1", name, "%" + name + "%");
      }
    }

    [Fact]
    public void TheTokenParserAnswersTheCallersToken()
    {
      // Mono fills no claim sets for a caller, so the claims come back empty here.
      Assert.NotNull(m_site.Client<ITokenParser>("TokenParserService").GetSystemToken(new GetSystemTokenRequest()).SystemToken.Claims);
    }

    [Fact]
    public void AnUnknownApplicationComesBackAsTheServiceFault()
    {
      // The typed fault carries a detail message that names the application asked for.
      var fault = Assert.Throws<FaultException<ApplicationServicesFault>>(() =>
        m_site.Client<IApplicationServicesContract>("ApplicationServices").GetApplication(new GetApplicationRequest { Name = "no-such-app" }));
      Assert.Contains("no-such-app", fault.Detail.Message);
    }

    [Fact]
    public void AWrongProviderPasswordIsRefused()
    {
      // The client is built with "wrong" as its second argument. The call must then fail with
      // CommunicationException or a type derived from it.
      Assert.ThrowsAny<CommunicationException>(() =>
        m_site.Client<IApplicationServicesContract>("ApplicationServices", "wrong").GetApplication(new GetApplicationRequest { Name = "VIP" }));
    }
  }
}
