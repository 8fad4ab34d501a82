/*
 * Builds applications, accounts, roles, unit hierarchies and profiles through service interfaces
 * resolved from ObjectBuilder, and checks the bindings and queries that join them on PostgreSQL.
 * Each test writes in one data-context scope and checks in a later one, so the assertions see what
 * was stored rather than objects still held by the writing scope. Every name and symbol starts
 * from m_name, which Dispose uses to delete each kind of row the tests create. The private helper
 * sets up two active, published applications and an account not yet in either, for the activation
 * and search tests.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Account.ServiceLayer;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using Role.ServiceLayer.Interfaces;
using Vip.DomainModel.Role;
using Xunit;

namespace RentaRel.Tests.Account
{
  /// <summary>
  /// An application with roles, a role group and a profile, and their assignment to an account, through the
  /// service layer on PostgreSQL.
  /// </summary>
  public class ApplicationRoleProfileTests : IDisposable
  {
    /// <summary>
    /// Ten hex characters of a fresh GUID keep one test's rows apart from other tests and earlier
    /// runs.
    /// </summary>
    private readonly string m_name = "app-" + Guid.NewGuid().ToString("N").Substring(0, 10);

    public ApplicationRoleProfileTests()
    {
      VipBackEnd.EnsureReady();
    }

    public void Dispose()
    {
      // Exact name suffices for accounts, since every account these tests create is named m_name
      // with no suffix.
      VipBackEnd.Execute("DELETE FROM HistoryItem WHERE HI_OBJECT_ID IN (SELECT ACC_ID FROM Account WHERE ACC_NAME = @p0)", m_name);
      // History and version rows go before the accounts because their subqueries find the account
      // ids through the Account rows.
      VipBackEnd.Execute("DELETE FROM AccountVersion WHERE VER_PARENT_ID IN (SELECT ACC_ID FROM Account WHERE ACC_NAME = @p0)", m_name);
      VipBackEnd.Execute("DELETE FROM Account WHERE ACC_NAME = @p0", m_name);
      // LIKE covers the suffixed names: the roles m_name-R and m_name-G, and the applications
      // m_name and m_name-2.
      VipBackEnd.Execute("DELETE FROM RoleModuleRole WHERE ROL_SYMBOL LIKE @p0", m_name + "%");
      VipBackEnd.Execute("DELETE FROM RoleModuleApplication WHERE APP_NAME LIKE @p0", m_name + "%");
      // Relations go before their hierarchy, since the subquery finds the hierarchy's id by its
      // name.
      VipBackEnd.Execute("DELETE FROM HierarchyUnitRelation WHERE HUR_HIERARCHY_ID IN (SELECT HUH_ID FROM HierarchyUnitHierarchy WHERE HUH_NAME = @p0)", m_name);
      VipBackEnd.Execute("DELETE FROM HierarchyUnitHierarchy WHERE HUH_NAME = @p0", m_name);
      // Units and unit types are matched on m_name because the test passes it as the unit's third
      // create argument and as the type's second.
      VipBackEnd.Execute("DELETE FROM HierarchyUnit WHERE HU_PRIMARY_ID = @p0; DELETE FROM HierarchyUnitType WHERE HUT_SYMBOL = @p0", m_name);
    }

    [Fact]
    public void ProfileIsBoundToAUnitOfItsApplicationsHierarchy()
    {
      int appId, accountId, profileId, unitId;
      using (SimpleDataContextManager.CreateScoped())
      {
        appId = ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>().CreateNewApplication(m_name, "Aplikacja").Id;
        accountId = ObjectBuilder.GetInstance<IUserAccountServiceLayer>()
          .CreateNewAccount(m_name, "Nowak", "Jan", "P" + m_name, "S" + m_name, "Kraków", "30-001", "Długa", "1", "123", "jan@example.com").Id;
        var type = ObjectBuilder.GetInstance<global::Hierarchy.ServiceLayer.IUnitTypeServices>().CreateNewUnitType("Dział", m_name, "dział");
        unitId = ObjectBuilder.GetInstance<global::Hierarchy.ServiceLayer.IUnitServices>().CreateNewUnit("Kadry", null, m_name, null, "Kraków", "Rynek", "1", "31-000", type.Id).Id;
        var hierarchies = ObjectBuilder.GetInstance<global::Hierarchy.ServiceLayer.IHierarchyServices<global::Hierarchy.DomainModel.Unit>>();
        var hierarchyId = hierarchies.CreateNewHierarchy(m_name).Id;
        hierarchies.AddNewItemToHierarchy(hierarchyId, null, unitId);
        // Links the new hierarchy to the application, which makes the unit one of the
        // application's units for the binding below.
        ObjectBuilder.GetInstance<HierarchyToApplicationIntegration.ServiceLayer.Interfaces.IApplicationServices>().SetHierarchy(appId, null, hierarchyId);
        // The primary profile starts yesterday and has a null end, and it links the application to
        // the account.
        profileId = ObjectBuilder.GetInstance<IProfileServices>().CreateNew("Profil", "Opis", ProfileType.Primary, DateTime.Today.AddDays(-1), null, appId, accountId).Id;
      }

      var bindings = ObjectBuilder.GetInstance<global::ProfileToHierarchy.ServiceLayer.Interfaces.IProfileServices>();
      using (SimpleDataContextManager.CreateScoped())
        Assert.True(bindings.SaveProfile2Unit(profileId, unitId));
      using (SimpleDataContextManager.CreateScoped())
      {
        Assert.Equal(unitId, bindings.GetProfileById(profileId).Profile2Unit.Unit.Id);
        // The account is found through the unit because its profile in this application is bound
        // there; the unbinding that follows is checked in the next scope.
        Assert.Equal(new[] { accountId }, bindings.GetAccountsForUnitInApplication_WCF(unitId, appId).Select(a_account => a_account.Id));
        Assert.True(bindings.UnbindProfile2Unit(profileId));
      }
      using (SimpleDataContextManager.CreateScoped())
        Assert.Empty(bindings.GetAccountsForUnitInApplication_WCF(unitId, appId));
    }

    [Fact]
    public void ChangedApplicationDescriptionIsStored()
    {
      var apps = ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>();
      int appId;
      using (SimpleDataContextManager.CreateScoped())
      {
        appId = apps.CreateNewApplication(m_name, "Aplikacja").Id;
        // The update runs in the creating scope, and the new description is read back from a later
        // one.
        apps.UpdateApplication(appId, m_name, "Nowy opis");
      }
      using (SimpleDataContextManager.CreateScoped())
        Assert.Equal("Nowy opis", apps.GetById(appId).Description);
    }

    /// <summary>
    /// Creates two activated, published applications and an account in neither, returning the
    /// account id and handing out the application ids.
    /// </summary>
    private int CreateAccountBesideTwoPublishedApplications(out int[] a_appIds)
    {
      using (SimpleDataContextManager.CreateScoped())
      {
        var apps = ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>();
        // The names m_name and m_name-2 both match Dispose's LIKE on application names.
        a_appIds = new[] { m_name, m_name + "-2" }.Select(a_app => apps.CreateNewApplication(a_app, "Aplikacja").Id).ToArray();
        foreach (var id in a_appIds) { apps.ActivateApplication(id); apps.PublishApplication(id); }
        return ObjectBuilder.GetInstance<IUserAccountServiceLayer>()
          .CreateNewAccount(m_name, "Nowak", "Jan", "P" + m_name, "S" + m_name, "Kraków", "30-001", "Długa", "1", "123", "jan@example.com").Id;
      }
    }

    [Fact]
    public void ApplicationsActivatedForAnAccountAreNotListedOnAnyPage()
    {
      int accountId = CreateAccountBesideTwoPublishedApplications(out int[] appIds);
      using (SimpleDataContextManager.CreateScoped())
      {
        var accountApps = ObjectBuilder.GetInstance<IApplicationServiceLayer>();
        foreach (var id in appIds) accountApps.ActivateAccountInApplication(accountId, id);
        // With the account activated in both applications, asking which of these two it is not in
        // gives an empty result.
        Assert.Empty(accountApps.GetAppsNotActivatedForAccount(accountId, appIds, 0, 1, "Name", true, out _));
      }
    }

    [Fact]
    public void AccountInTwoFilteredApplicationsIsFoundOnce()
    {
      int accountId = CreateAccountBesideTwoPublishedApplications(out int[] appIds);
      using (SimpleDataContextManager.CreateScoped())
        foreach (var id in appIds) ObjectBuilder.GetInstance<IApplicationServiceLayer>().ActivateAccountInApplication(accountId, id);

      using (SimpleDataContextManager.CreateScoped())
      {
        // Activation in two applications gives the account two links, yet filtering by both ids
        // must return it once with a total of 1; the repository is searched by the value given as
        // the account's fourth create argument, the service below by the account name.
        var found = new Vip.DataAccess.Repositores.AccountRepository().FindByParameters(null, null, "P" + m_name, null, appIds, null, null, null, null, null, out var total);
        Assert.Equal(new[] { accountId }, found.Select(a_account => a_account.Id));
        Assert.Equal(1, total);
        Assert.Equal(new[] { accountId }, ObjectBuilder.GetInstance<IAccountServices>().Find(null, m_name, null, null, null, appIds, null, null, null, null, null, out _).Select(a_account => a_account.Id));
      }
    }

    [Fact]
    public void PrimaryProfileLyingInsideThePeriodCountsAsAnotherOne()
    {
      int appId, accountId;
      var profiles = ObjectBuilder.GetInstance<IProfileServices>();
      using (SimpleDataContextManager.CreateScoped())
      {
        appId = ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>().CreateNewApplication(m_name, "Aplikacja").Id;
        accountId = ObjectBuilder.GetInstance<IUserAccountServiceLayer>()
          .CreateNewAccount(m_name, "Nowak", "Jan", "P" + m_name, "S" + m_name, "Kraków", "30-001", "Długa", "1", "123", "jan@example.com").Id;
        // An existing primary profile running from day 10 to day 20 after today.
        profiles.CreateNew("Profil", "Opis", ProfileType.Primary, DateTime.Today.AddDays(10), DateTime.Today.AddDays(20), appId, accountId);
      }
      using (SimpleDataContextManager.CreateScoped())
        Assert.True(profiles.AccountHasOtherPrimaryProfileForAppInPeriod(DateTime.Today, DateTime.Today.AddDays(30), appId, 0, accountId));
    }

    [Fact]
    public void ApplicationWithRolesAndProfileIsAssignedToAnAccount()
    {
      int appId, accountId, profileId, roleId, groupId;
      using (SimpleDataContextManager.CreateScoped())
      {
        var apps = ObjectBuilder.GetInstance<global::Application.ServiceLayer.IApplicationServices>();
        appId = apps.CreateNewApplication(m_name, "Aplikacja testowa").Id;
        apps.ActivateApplication(appId);
        apps.PublishApplication(appId);

        var roles = ObjectBuilder.GetInstance<IRoleServices>();
        // The role and the group are both made by CreateNew, told apart by the last argument, with
        // symbols m_name-R and m_name-G.
        roleId = roles.CreateNew("Czytelnik", m_name + "-R", "Odczyt", 'R').Id;
        groupId = roles.CreateNew("Kadry", m_name + "-G", "Grupa", 'G').Id;
        accountId = ObjectBuilder.GetInstance<IUserAccountServiceLayer>()
          .CreateNewAccount(m_name, "Nowak", "Jan", "P" + m_name, "S" + m_name, "Kraków", "30-001", "Długa", "1", "123", "jan@example.com").Id;
      }

      // Assigned in another request, as the identity provider's pages do.
      using (SimpleDataContextManager.CreateScoped())
      {
        // The role is made active in the application and placed in the group, and the account is
        // activated in the application before a profile there receives the role.
        var roles = ObjectBuilder.GetInstance<IRoleServices>();
        roles.ActivateInApplication(roleId, appId);
        roles.AddToGroup(new Collection<int> { roleId }, groupId);
        ObjectBuilder.GetInstance<IApplicationServiceLayer>().ActivateAccountInApplication(accountId, appId);

        var profiles = ObjectBuilder.GetInstance<IProfileServices>();
        profileId = profiles.CreateNew("Profil", "Opis", ProfileType.Primary, DateTime.Today.AddDays(-1), null, appId, accountId).Id;
        profiles.AddRole(profileId, roleId);
      }

      using (SimpleDataContextManager.CreateScoped())
      {
        // Each check reaches the one role by a different path, through the application, the group
        // or the profile, and the account's primary profile is then found by account name and
        // application.
        Assert.True(ObjectBuilder.GetInstance<IApplicationServiceLayer>().IsUserInApplication(m_name, appId));
        var roles = ObjectBuilder.GetInstance<IRoleServices>();
        Assert.Equal(new[] { roleId }, roles.GetActivedInApplication_WCF(appId).Select(a_role => a_role.Id));
        Assert.Equal(new[] { roleId }, roles.GetActivedInGroup(groupId, null, null, null, null, out _).Select(a_role => a_role.Id));
        Assert.Equal(new[] { roleId }, roles.GetActivedInProfile_WCF(profileId, null, null, null, null).Select(a_role => a_role.Id));
        Assert.Equal(profileId, ObjectBuilder.GetInstance<IProfileServices>().FindPrimaryProfile_WCF(m_name, appId).Id);
      }
    }
  }
}
