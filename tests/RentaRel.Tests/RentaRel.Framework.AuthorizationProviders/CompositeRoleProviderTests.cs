/*
 * Tests the composite role provider inside the test site. ListRoleProvider supplies fixed roles or
 * always fails, and ApplicationRoleProvider is the composite under test. RoleManagedVipSite
 * splices a role manager chaining them into the site configuration. The single test queries Roles
 * through a request and expects the union of the ordered providers, with the failing one passed
 * over.
 */
using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Linq;
using System.Web.Security;
using RentaRel.Framework.AuthorizationProviders.Composite;
using RentaRel.Tests.VipImpl;
using Xunit;

namespace RentaRel.Tests.AuthorizationProviders
{
  /// <summary>
  /// A role provider with fixed roles, "user:role,role;user:role" in its roles setting; one with
  /// fail="true" throws from every call.
  /// </summary>
  public class ListRoleProvider : RoleProvider
  {
    private string[][] m_userRoles;
    private bool m_fail;

    public override void Initialize(string a_name, NameValueCollection a_config)
    {
      // "u:A,B;v:C" splits on ';' into entries, then on ':' and ',' into ["u","A","B"] and
      // ["v","C"], with the user first and the roles after. Without the setting there is one entry
      // holding only an empty string, which yields no roles.
      m_userRoles = (a_config["roles"] ?? string.Empty).Split(';').Select(a_entry => a_entry.Split(':', ',')).ToArray();
      // Only the exact lower-case text "true" turns failure on.
      m_fail = a_config["fail"] == "true";
      // Both custom attributes are taken out before the base initializer sees the rest.
      a_config.Remove("roles");
      a_config.Remove("fail");
      base.Initialize(a_name, a_config);
    }

    public override string[] GetRolesForUser(string a_username)
    {
      if(m_fail)
      {
        throw new ProviderException("provider is down");
      }
      // Every entry for the user contributes its roles, so a user listed twice gets both lists.
      return m_userRoles.Where(a_entry => a_entry[0] == a_username).SelectMany(a_entry => a_entry.Skip(1)).ToArray();
    }

    public override bool IsUserInRole(string a_username, string a_roleName) => GetRolesForUser(a_username).Contains(a_roleName);

    public override string ApplicationName { get; set; }
    public override void AddUsersToRoles(string[] a_usernames, string[] a_roleNames) => throw new NotSupportedException();
    public override void CreateRole(string a_roleName) => throw new NotSupportedException();
    public override bool DeleteRole(string a_roleName, bool a_throwOnPopulatedRole) => throw new NotSupportedException();
    public override string[] FindUsersInRole(string a_roleName, string a_usernameToMatch) => throw new NotSupportedException();
    public override string[] GetAllRoles() => throw new NotSupportedException();
    public override string[] GetUsersInRole(string a_roleName) => throw new NotSupportedException();
    public override void RemoveUsersFromRoles(string[] a_usernames, string[] a_roleNames) => throw new NotSupportedException();
    public override bool RoleExists(string a_roleName) => throw new NotSupportedException();
  }

  /// <summary>
  /// Write operations throw; reading roles is left to the composite base.
  /// </summary>
  public class ApplicationRoleProvider : CompositeRoleProvider
  {
    public override void AddUsersToRoles(string[] a_usernames, string[] a_roleNames) => throw new NotSupportedException();
    public override void CreateRole(string a_roleName) => throw new NotSupportedException();
    public override bool DeleteRole(string a_roleName, bool a_throwOnPopulatedRole) => throw new NotSupportedException();
    public override void RemoveUsersFromRoles(string[] a_usernames, string[] a_roleNames) => throw new NotSupportedException();
  }

  /// <summary>
  /// The relying application with a role manager whose default provider chains three others, in
  /// the order "second, broken, ,first,first".
  /// </summary>
  public sealed class RoleManagedVipSite : VipSite
  {
    /// <summary>
    /// The role manager is inserted right after the opening system.web tag of the site
    /// configuration.
    /// </summary>
    public RoleManagedVipSite()
      : base(a_config => a_config.Replace("<system.web>", "<system.web>" + RoleManager()))
    {
    }

    private static string RoleManager()
    {
      // The provider types are named with this test assembly's own name, so the configuration
      // resolves them whatever the assembly is called.
      string tests = typeof(ListRoleProvider).Assembly.GetName().Name;
      return $@"
    <roleManager enabled=""true"" defaultProvider=""composite"">
      <providers>
        <clear />
        <add name=""first"" type=""RentaRel.Tests.AuthorizationProviders.ListRoleProvider, {tests}"" roles=""jan:A,B;ewa:C"" />
        <add name=""second"" type=""RentaRel.Tests.AuthorizationProviders.ListRoleProvider, {tests}"" roles=""jan:D,A"" />
        <add name=""broken"" type=""RentaRel.Tests.AuthorizationProviders.ListRoleProvider, {tests}"" fail=""true"" />
        <add name=""composite"" type=""RentaRel.Tests.AuthorizationProviders.ApplicationRoleProvider, {tests}"" order=""second, broken, ,first;first"" />
      </providers>
    </roleManager>";
    }
  }

  public class CompositeRoleProviderTests : IClassFixture<RoleManagedVipSite>
  {
    private readonly RoleManagedVipSite m_site;

    public CompositeRoleProviderTests(RoleManagedVipSite a_site)
    {
      m_site = a_site;
    }

    [Fact]
    public void Roles_AreTheUnionOfTheOrderedProviders_PassingOverOneThatFails()
    {
      // Run evaluates the Roles calls inside a request, where the configured default provider, the
      // composite, answers.
      string answer = new Browser(m_site).Run((a_context, a_argument) =>
        string.Join(",", Roles.GetRolesForUser("jan")) + "|" + Roles.IsUserInRole("ewa", "C") + "|" + Roles.IsUserInRole("ewa", "D")).Body;

      // Worked through the order: second gives D,A; broken throws and is passed over; the blank
      // name adds nothing; first gives A,B, where A repeats. The union keeps first appearances,
      // giving D,A,B. The second user's C comes from first, and no provider gives that user D.
      Assert.Equal("D,A,B|True|False", answer);
    }
  }
}
