/*
 * Drives the hosted identity provider site as a browser would. AdminBrowser signs on as the seeded
 * administrator, keeps the session cookie, posts forms with their hidden fields, selected options
 * and the fields given, and follows the site's navigation redirects. Each test opens a page,
 * presses buttons through posted fields, and checks the messages shown and the rows written
 * through VipBackEnd. The browser is an xUnit class fixture, so the tests of one class share one
 * signed-on session. A random m_name per test instance keeps each test's rows apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Web;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.Tokens;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Tests.Account;
using RentaRel.Tests.VipImpl;
using Xunit;

namespace RentaRel.Tests.IdentityProviderSite
{
  /// <summary>
  /// A browser signed on to the hosted identity provider site as the seeded administrator: it follows the site's
  /// redirects and posts its forms back (hidden fields, the fields given and the button pressed).
  /// </summary>
  public sealed class AdminBrowser : IDisposable
  {
    /// <summary>
    /// The hosted site lives as long as the browser; Dispose deletes it.
    /// </summary>
    private readonly IdentityProviderSite m_site = new IdentityProviderSite();
    /// <summary>
    /// The session cookie, replaced only by a response that sets a new one.
    /// </summary>
    private string m_cookie;

    public AdminBrowser()
    {
      // The sign-on runs as a chain: open VIP.SignOn, post to SignOn.ashx, then post the log-on
      // control's user name, password and button. Two further posts of the returned pages' forms,
      // with no fields of their own, end on the page kept in Home.
      SiteResponse page = Get("VIP.SignOn");
      page = Post(page, "SignOn.ashx", new Dictionary<string, string>());
      page = Post(page, null, new Dictionary<string, string> { { "m_logOnControl$UserName", "admin" }, { "m_logOnControl$Password", "Vip-admin-1" }, { "m_logOnControl$LoginButton", "Log on" } });
      Home = Post(Post(page, null, new Dictionary<string, string>()), null, new Dictionary<string, string>());
    }

    public SiteResponse Home { get; }

    public void Dispose() => m_site.Delete();

    public SiteResponse Get(string a_url) => Send(a_url, null);

    /// <summary>Calls a page's method (Page.aspx/Method) with a JSON body, as ASP.NET AJAX's client script does.</summary>
    public SiteResponse PostJson(string a_url, string a_json) => m_site.Host.Request(a_url, m_cookie, null, null, a_json);

    /// <summary>Posts the page's form with its hidden fields and the given ones (names after the content prefix).</summary>
    public SiteResponse Post(SiteResponse a_page, string a_url, IDictionary<string, string> a_fields)
    {
      // Every hidden input becomes a field with its HTML-decoded value. The pattern expects
      // type="hidden" to be the input's first attribute.
      var form = Regex.Matches(a_page.Body, "<input type=\"hidden\"[^>]*>").Cast<Match>()
                      .ToDictionary(a_m => Regex.Match(a_m.Value, "name=\"([^\"]*)\"").Groups[1].Value, a_m => HttpUtility.HtmlDecode(Regex.Match(a_m.Value, "value=\"([^\"]*)\"").Groups[1].Value));
      // As a browser does: each drop-down posts its selected option.
      foreach (Match select in Regex.Matches(a_page.Body, "<select name=\"([^\"]*)\"(?:(?!</select>).)*?<option selected=\"selected\" value=\"([^\"]*)\"", RegexOptions.Singleline))
        form[select.Groups[1].Value] = HttpUtility.HtmlDecode(select.Groups[2].Value);
      // The given fields override the hidden ones of the same name. Names that start with
      // "m_logOnControl" or "__" go as they are; every other name gets the content placeholder
      // prefix, so "m_navigator$x" is posted as "ctl00$_mainContentPlaceHolder$m_navigator$x".
      foreach (var field in a_fields)
        form[field.Key.StartsWith("m_logOnControl") || field.Key.StartsWith("__") ? field.Key : "ctl00$_mainContentPlaceHolder$" + field.Key] = field.Value;
      // The action of the page's first form, HTML-decoded.
      string action = HttpUtility.HtmlDecode(Regex.Match(a_page.Body, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
      // A page's own form posts to its address relative to its folder.
      return Send(a_url ?? (Regex.IsMatch(action, "^(https?:|/)") ? action : m_path.Substring(0, m_path.LastIndexOf('/') + 1) + action.TrimStart('.', '/')), form);
    }

    /// <summary>Posts a step of the new-user wizard: its button and fields (names after the step's prefix, then values).</summary>
    public SiteResponse WizardStep(SiteResponse a_page, string a_step, string a_button, params string[] a_fields)
    {
      // The button's value does not matter; any value makes the page see that button as pressed.
      var form = new Dictionary<string, string> { { "m_navigator$ctl01$" + a_step + "$" + a_button, "x" } };
      // The fields come in pairs, name then value, each name after the step's prefix.
      for (int i = 0; i < a_fields.Length; i += 2)
        form["m_navigator$ctl01$" + a_step + "$" + a_fields[i]] = a_fields[i + 1];
      return Post(a_page, null, form);
    }

    /// <summary>
    /// The path of the last request, relative to the site root, which Post uses to resolve a
    /// relative form action.
    /// </summary>
    private string m_path;

    private SiteResponse Send(string a_url, IDictionary<string, string> a_form)
    {
      m_path = Regex.Replace(HttpUtility.HtmlDecode(a_url), "^(https?://[^/]+)?[./]*", "");
      SiteResponse response = m_site.Host.Request(m_path, m_cookie, a_form, null);
      m_cookie = response.Cookie ?? m_cookie;
      // The pages' navigation answers a move with a plain redirect to the next step.
      return response.Status == 302 && response.Location.Contains("?nav=") ? Send(response.Location, null) : response;
    }

    /// <summary>
    /// Joins the texts of the page's error, information and warning elements with '|', each up to
    /// its first '&lt;' and HTML-decoded. The result is empty when the page shows none.
    /// </summary>
    public static string Messages(SiteResponse a_page) => string.Join("|", Regex.Matches(a_page.Body, "class=\"CSS_(?:Error|Info|Warning)\">([^<]*)").Cast<Match>().Select(a_m => HttpUtility.HtmlDecode(a_m.Groups[1].Value)));
  }

  public class AdminPagesTests : IClassFixture<AdminBrowser>
  {
    private readonly AdminBrowser m_browser;
    /// <summary>
    /// "h" followed by 8 hex digits of a new Guid. Names built from it keep each test's rows apart.
    /// </summary>
    private readonly string m_name = "h" + Guid.NewGuid().ToString("N").Substring(0, 8);

    public AdminPagesTests(AdminBrowser a_browser)
    {
      m_browser = a_browser;
    }

    [Fact]
    public void TheHomePageShowsTheUserAndAMenuWhoseEveryPageOpens()
    {
      Assert.Contains("VIP Administrator (admin)", m_browser.Home.Body);
      var pages = Regex.Matches(m_browser.Home.Body, "href=\"(/Pages/[^\"]*)\"").Cast<Match>().Select(a_m => a_m.Groups[1].Value).ToList();
      // The home page's menu links to 17 pages. Each must answer 200, show the content placeholder
      // and contain no exception text.
      Assert.Equal(17, pages.Count);
      foreach (string page in pages)
      {
        SiteResponse response = m_browser.Get(page);
        Assert.True(response.Status == 200 && response.Body.Contains("_mainContentPlaceHolder_") && !response.Body.Contains("Exception"), page);
      }
    }

    [Fact]
    public void TheHomePageTakesAUserWhoseTokenCarriesNoAccountDetails()
    {
      var user = new UserInfo(new GenericIdentity("admin"), new List<AttributeClaim>());
      // A user built from an identity with an empty claim list. The tests pass when the page and
      // the control initialise from it without throwing.
      user.Init();

      new UserIntegration.Web._Default().InitPage(user);
    }

    [Fact]
    public void TheMasterPageTakesAUserWhoseTokenCarriesNoAccountDetails()
    {
      var user = new UserInfo(new GenericIdentity("admin"), new List<AttributeClaim>());
      user.Init();

      new UserIntegration.Web.Default().InitControl(user);
    }

    [Fact]
    public void CreatesAUserAccountAndRefusesAnInvalidLogin()
    {
      const string NAV = "m_navigator$ctl01$UserAccountEdit$";
      const string DETAILS = NAV + "m_accDetailsTab$ctl04$";
      // Pressing New on the account search posts from the search page and leads to the account
      // edit page.
      SiteResponse edit = m_browser.Post(m_browser.Get("Pages/Account/UserAccounts.aspx"), null,
        new Dictionary<string, string> { { "m_navigator$ctl01$UserAccountSearch$m_searchPanel$m_toolbarContainer$m_NewButton", "Nowe" } });
      var account = new Dictionary<string, string> { { DETAILS + "m_AccFirstNameTB", "Jan" }, { DETAILS + "m_AccSurnameTB", "Kowalski" }, { DETAILS + "m_AccCityTB", "Kraków" }, { NAV + "m_saveButton", "Zapisz" } };

      // The login name and the identifier get the same value. With "-x" appended the account is
      // refused, and the same edit page is then posted again with the plain name.
      account[DETAILS + "m_AccLoginNameTB"] = account[DETAILS + "m_AccIdentTB"] = m_name + "-x";
      Assert.Equal("Nieprawidłowa nazwa użytkownika.", AdminBrowser.Messages(m_browser.Post(edit, null, account)));
      account[DETAILS + "m_AccLoginNameTB"] = account[DETAILS + "m_AccIdentTB"] = m_name;
      Assert.Equal("Konto zostało utworzone..", AdminBrowser.Messages(m_browser.Post(edit, null, account)));

      // Only one of the two names was stored. count(*) comes back as a long, hence 1L.
      Assert.Equal(1L, VipBackEnd.Scalar("SELECT count(*) FROM Account WHERE ACC_NAME IN (@p0, @p1)", m_name, m_name + "-x"));
    }

    [Fact]
    public void TheAccountEditShowsTheAccountOverItsTabsAndOnePageOfTheApplicationsNotActivated()
    {
      // More applications than the grid's page of 5.
      VipBackEnd.Execute("INSERT INTO RoleModuleApplication (APP_NAME, APP_ACTIVE, APP_PUBLISHED) SELECT @p0 || g, true, true FROM generate_series(1, 6) g", m_name);
      // The account and its user row are inserted in one statement, which returns the account's id
      // for the grid selection.
      object account = VipBackEnd.Scalar("WITH a AS (INSERT INTO Account (ACC_NAME, ACC_IS_ACTIVE) VALUES (@p0, true) RETURNING ACC_ID), " +
        "u AS (INSERT INTO AccountUser (ACCUSR_ID, ACCUSR_FIRST_NAME, ACCUSR_SURNAME) SELECT ACC_ID, 'Jan', 'Nowak' FROM a) SELECT ACC_ID FROM a", m_name);
      const string PANEL = "m_navigator$ctl01$UserAccountSearch$m_searchPanel$";
      SiteResponse found = m_browser.Post(m_browser.Get("Pages/Account/UserAccounts.aspx"), null, new Dictionary<string, string>
        { { PANEL + "m_criteriaTemplateContainer$m_AccLoginNameTB", m_name }, { PANEL + "m_searchButton", "Szukaj" } });

      // The grid row is chosen by posting the account id in the grid's "sel" field before Edit is
      // pressed.
      SiteResponse edit = m_browser.Post(found, null, new Dictionary<string, string> { { PANEL + "m_resultGrid$sel", account.ToString() }, { PANEL + "m_selectedItemToolbarContainer$m_EditButton", "Edytuj" } });

      // The six applications go as soon as the page has been fetched: '_' matches the one-digit
      // suffix of each name.
      VipBackEnd.Execute("DELETE FROM RoleModuleApplication WHERE APP_NAME LIKE @p0 || '_'", m_name);
      // The account's header heads the applications tab and the password tab.
      Assert.Equal(2, Regex.Matches(edit.Body, "CSS_TextInfo\">Nowak<").Count);
      // Five selectors show exactly one grid page of the six applications not yet activated.
      Assert.Equal(5, Regex.Matches(edit.Body, "m_NotAssociatedAppsGrid\\$sel\"").Count);
    }

    [Fact]
    public void CreatesARole()
    {
      const string EDIT = "m_RoleNavigator$ctl01$RoleEdit$ctl02$ctl02$";
      SiteResponse edit = m_browser.Post(m_browser.Get("Pages/Role/DefaultRole.aspx"), null,
        new Dictionary<string, string> { { "m_RoleNavigator$ctl01$RoleSearch$m_searchPanel$m_toolbarContainer$m_newButton", "Nowa rola" } });

      SiteResponse saved = m_browser.Post(edit, null, new Dictionary<string, string> { { EDIT + "m_roleNameTb", "Rola " + m_name }, { EDIT + "m_roleSymbolTb", m_name }, { EDIT + "m_saveButton", "Zapisz" } });

      Assert.Equal("Zapisano.", AdminBrowser.Messages(saved));
      Assert.Equal("Rola " + m_name, VipBackEnd.Scalar("SELECT ROL_NAME FROM RoleModuleRole WHERE ROL_SYMBOL = @p0", m_name));
    }

    [Fact]
    public void ARoleEditRefusedKeepsWhatTheUserEntered()
    {
      const string EDIT = "m_RoleNavigator$ctl01$RoleEdit$ctl02$ctl02$";
      SiteResponse edit = m_browser.Post(m_browser.Get("Pages/Role/DefaultRole.aspx"), null,
        new Dictionary<string, string> { { "m_RoleNavigator$ctl01$RoleSearch$m_searchPanel$m_toolbarContainer$m_newButton", "Nowa rola" } });
      // After the first save, the page shows the stored role, and the refused save below is posted
      // from it.
      edit = m_browser.Post(edit, null, new Dictionary<string, string> { { EDIT + "m_roleNameTb", "Rola " + m_name }, { EDIT + "m_roleSymbolTb", m_name }, { EDIT + "m_saveButton", "Zapisz" } });

      // The stored role renamed without a symbol: refused, and the new name stays in its box.
      SiteResponse refused = m_browser.Post(edit, null, new Dictionary<string, string> { { EDIT + "m_roleNameTb", "Nowa " + m_name }, { EDIT + "m_roleSymbolTb", "" }, { EDIT + "m_saveButton", "Zapisz" } });

      Assert.Contains("value=\"Nowa " + m_name + "\"", refused.Body);
      // The refused save left the stored name as it was.
      Assert.Equal("Rola " + m_name, VipBackEnd.Scalar("SELECT ROL_NAME FROM RoleModuleRole WHERE ROL_SYMBOL = @p0", m_name));
    }

    [Fact]
    public void CreatesAndPublishesAUnitType()
    {
      const string TYPE = "UnitTypeNavControl1$ctl01$UnitTypeEdit$";
      SiteResponse edit = m_browser.Post(m_browser.Get("Pages/Hierarchy/UnitType/Default.aspx"), null,
        new Dictionary<string, string> { { "UnitTypeNavControl1$ctl01$UnitTypeSearch$m_searchPanel$m_toolbarContainer$m_New", "Nowy typ" } });

      // The name and an 8-character symbol from m_name are entered and Save is pressed.
      edit = m_browser.Post(edit, null, new Dictionary<string, string> { { TYPE + "ctl02", "Typ " + m_name }, { TYPE + "ctl03", m_name.Substring(0, 8) }, { TYPE + "ctl06", "Zapisz" } });
      Assert.Equal("Typ jednostki został zapisany.", AdminBrowser.Messages(edit));
      // Published from the page the save showed: the type saved is the one published.
      Assert.Equal("Typ jednostki został opublikowany.", AdminBrowser.Messages(m_browser.Post(edit, null, new Dictionary<string, string> { { TYPE + "ctl07", "Opublikuj" } })));
      Assert.Equal(true, VipBackEnd.Scalar("SELECT HUT_PUBLISHED FROM HierarchyUnitType WHERE HUT_NAME = @p0", "Typ " + m_name));
    }

    [Fact]
    public void CreatesAndPublishesAnApplication()
    {
      const string EDIT = "m_navigator$ctl01$ApplicationEdit$";
      SiteResponse edit = m_browser.Post(m_browser.Get("Pages/Application/Applications.aspx"), null,
        new Dictionary<string, string> { { "m_navigator$ctl01$ApplicationSearch$m_searchPanel$m_toolbarContainer$m_New", "Nowy" } });

      edit = m_browser.Post(edit, null, new Dictionary<string, string> { { EDIT + "m_tabControl$ctl06", m_name }, { EDIT + "ctl03", "Zapisz" } });
      Assert.Equal("Zapis zakończony pomyślnie", AdminBrowser.Messages(edit));
      Assert.Equal("Publikacja zakończona pomyślnie", AdminBrowser.Messages(m_browser.Post(edit, null, new Dictionary<string, string> { { EDIT + "m_tabControl$ctl13", "Publikuj" } })));
      Assert.Equal(true, VipBackEnd.Scalar("SELECT APP_PUBLISHED FROM RoleModuleApplication WHERE APP_NAME = @p0", m_name));
    }

    [Fact]
    public void CreatesAProfileOfAnAccountInItsApplication()
    {
      // The account is inserted already linked to application 1, so the profile page can offer
      // that application.
      object account = VipBackEnd.Scalar("WITH a AS (INSERT INTO Account (ACC_NAME, ACC_IS_ACTIVE) VALUES (@p0, true) RETURNING ACC_ID), " +
        "u AS (INSERT INTO AccountUser (ACCUSR_ID, ACCUSR_FIRST_NAME, ACCUSR_SURNAME) SELECT ACC_ID, 'Jan', 'Nowak' FROM a), " +
        "p AS (INSERT INTO AccountApplication (ACCAPP_ACC_ID, ACCAPP_APP_ID) SELECT ACC_ID, 1 FROM a) SELECT ACC_ID FROM a", m_name);
      const string NAV = "m_ProfileNavigator$ctl01$", DETAILS = NAV + "ProfileDetails$ctl02$ctl02$";
      // The profile page runs as a chain: search the account by name, select it, show its
      // profiles, then press New.
      SiteResponse accounts = m_browser.Post(m_browser.Get("Pages/Role/DefaultProfile.aspx"), null, new Dictionary<string, string>
        { { NAV + "AccountSearch$m_searchPanel$m_criteriaTemplateContainer$m_nameTB", m_name }, { NAV + "AccountSearch$m_searchPanel$m_searchButton", "Szukaj" } });
      SiteResponse profiles = m_browser.Post(accounts, null, new Dictionary<string, string>
        { { NAV + "AccountSearch$m_searchPanel$m_resultGrid$sel", account.ToString() }, { NAV + "AccountSearch$m_searchPanel$m_selectedItemToolbarContainer$m_showProfilesButton", "Dalej" } });
      SiteResponse edit = m_browser.Post(profiles, null, new Dictionary<string, string> { { NAV + "ProfileSearch$m_searchPanel$m_toolbarContainer$m_newButton", "Nowy" } });

      SiteResponse saved = m_browser.Post(edit, null, new Dictionary<string, string>
        { { DETAILS + "m_AppCb", "1" }, { DETAILS + "m_ProfNameTb", "Profil " + m_name }, { DETAILS + "m_ProfDateActiveFrom", DateTime.Today.ToString("yyyy-MM-dd") }, { DETAILS + "m_saveButton", "Zapisz" } });

      Assert.Equal("Zapisano", AdminBrowser.Messages(saved));
      // PROF_APP_ID compares with the int 1, unlike a count, which comes back as a long.
      Assert.Equal(1, VipBackEnd.Scalar("SELECT PROF_APP_ID FROM RoleModuleProfile WHERE PROF_ACC_ID = @p0 AND PROF_NAME = @p1", account, "Profil " + m_name));
    }

    [Fact]
    public void CreatesAnAttributeOfAnObjectType()
    {
      var type = Guid.NewGuid();
      // The new object type uses m_name both as its name and as its description. The grid selects
      // it by its Guid.
      VipBackEnd.Execute("INSERT INTO AttributeObjectType (AOT_OBJECT_TYPE, AOT_TYPE_NAME, AOT_DESCRIPTION) VALUES (@p0, @p1, @p1)", type, m_name);
      const string NAV = "AttributeNavigationControl1$ctl01$";
      SiteResponse attributes = m_browser.Post(m_browser.Get("Pages/Attribute/Default.aspx"), null, new Dictionary<string, string>
        { { NAV + "AttributeObjectTypeSearch$m_searchPanel$m_resultGrid$sel", type.ToString() }, { NAV + "AttributeObjectTypeSearch$m_searchPanel$m_selectedItemToolbarContainer$m_Edit", "Edytuj" } });
      SiteResponse edit = m_browser.Post(attributes, null, new Dictionary<string, string> { { NAV + "AttributeSearch$m_new", "Nowy atrybut" } });

      SiteResponse saved = m_browser.Post(edit, null, new Dictionary<string, string>
        { { NAV + "AttributeEdit$ctl09", "Kolor" }, { NAV + "AttributeEdit$ctl11", "tekst" }, { NAV + "AttributeEdit$ctl12", "String" }, { NAV + "AttributeEdit$ctl29", "Zapisz" } });

      Assert.Equal("Zapisywanie powiodło się", AdminBrowser.Messages(saved));
      // The attribute entered as String is stored with that kind under the chosen type.
      Assert.Equal("String", VipBackEnd.Scalar("SELECT AT_KIND FROM AttributeTemplate JOIN AttributeType ON AT_ID = ATPL_TYPE_ID JOIN AttributeObjectType ON AOT_ID = ATPL_OBJECT_TYPE_ID WHERE AOT_OBJECT_TYPE = @p0 AND ATPL_NAME = 'Kolor'", type));
      // The type grid shows its first page only: the next run's type must be on it.
      VipBackEnd.Execute("DELETE FROM AttributeObjectType WHERE AOT_OBJECT_TYPE = @p0", type);
    }

    [Fact]
    public void TheChangeUnitPageSendsNoAssertionOfAnApplicationToTheAddressOfAnother()
    {
      // An application whose address is not the AppUrl the page is given.
      object app = VipBackEnd.Scalar("INSERT INTO RoleModuleApplication (APP_NAME, APP_ACTIVE, APP_PUBLISHED) VALUES (@p0, true, true) RETURNING APP_ID", m_name);
      SiteResponse page = m_browser.Get("ChangeUnit.aspx?AppId=" + app + "&AppUrl=" + HttpUtility.UrlEncode("http://127.0.0.1/"));

      // "__EVENTTARGET" starts with "__", so Post sends it without the prefix; it presses the
      // page's back control.
      SiteResponse answer = m_browser.Post(page, null, new Dictionary<string, string> { { "__EVENTTARGET", "m_btBack" } });

      // The application is removed before the assertion, so it is gone even when the assertion
      // fails.
      VipBackEnd.Execute("DELETE FROM RoleModuleApplication WHERE APP_NAME = @p0", m_name);
      Assert.DoesNotContain("SAMLResponse", answer.Body);
    }

    [Fact]
    public void TheNewUserWizardCreatesAnActiveUserWithAProfileItsRoleAndUnit()
    {
      // An application with a role and a unit hierarchy of one unit: the wizard asks for both.
      object app = VipBackEnd.Scalar("WITH a AS (INSERT INTO RoleModuleApplication (APP_NAME, APP_ACTIVE, APP_PUBLISHED) VALUES (@p0, true, true) RETURNING APP_ID), " +
        "h AS (INSERT INTO HierarchyUnitHierarchy (HUH_NAME, HUH_ACTIVATED, HUH_PUBLISHED, HUH_UNIQUE_ID) VALUES (@p0, true, true, @p1) RETURNING HUH_ID), " +
        "u AS (INSERT INTO HierarchyUnit (HU_NAME, HU_UNIQUE_ID, HU_ACTIVE, HU_PUBLISHED) VALUES (@p0 || 'U', @p1, true, true) RETURNING HU_ID), " +
        "r AS (INSERT INTO HierarchyUnitRelation (HUR_HIERARCHY_ID, HUR_SLAVE) SELECT HUH_ID, HU_ID FROM h, u), " +
        "ha AS (INSERT INTO HierarchyUnitHierarchyApplication (HUHA_APP_ID, HUHA_HIERARCHY_ID) SELECT APP_ID, HUH_ID FROM a, h), " +
        "ro AS (INSERT INTO RoleModuleRole (ROL_NAME, ROL_SYMBOL, ROL_IS_ACTIVE, ROL_TYPE) VALUES (@p0, @p0, true, 'R') RETURNING ROLE_ID) " +
        "INSERT INTO RoleModuleRole2Application (R2A_ROLE_ID, R2A_APP_ID) SELECT ROLE_ID, APP_ID FROM ro, a RETURNING R2A_APP_ID", m_name, Guid.NewGuid());
      SiteResponse Step(SiteResponse a_page, string a_step, string a_button, params string[] a_fields) => m_browser.WizardStep(a_page, a_step, a_button, a_fields);

      // Each step posts its fields after "m_navigator$ctl01$" and the step's name, then presses
      // the button given.
      SiteResponse page = Step(m_browser.Get("Pages/Wizard/NewUserWizard.aspx"), "MainAccountData", "m_NextButton",
        "ctl02$m_AccFirstNameTB", "Anna", "ctl02$m_AccSurnameTB", "Nowak", "ctl02$m_AccLoginNameTB", m_name, "ctl02$m_AccIdentTB", m_name, "ctl02$m_AccCityTB", "Gdańsk");
      // The attribute step passes with no fields. The password expires six months from today.
      page = Step(Step(page, "UserAttribute", "m_NextButton"), "UserPassword", "m_NextButton",
        "ctl02$m_NewPasswordTB", "Nowe-haslo-7", "ctl02$m_ConfirmedPasswordTB", "Nowe-haslo-7", "ctl02$m_ExpirationDate", DateTime.Today.AddMonths(6).ToString("yyyy-MM-dd"));
      // The application is selected in the grid of applications not yet associated and added, and
      // then the wizard moves on.
      page = Step(Step(page, "UserApplication", "ctl02$m_AddToAppButton", "ctl02$m_NotAssociatedAppsGrid$sel", app.ToString()), "UserApplication", "m_NextButton");
      page = Step(page, "NewUserProfile", "m_NextButton", "ctl02$m_AppCb", app.ToString(), "ctl02$m_ProfNameTb", "Profil " + m_name, "ctl02$m_ProfDateActiveFrom", DateTime.Today.ToString("yyyy-MM-dd"));
      // The application's only role is offered; included, it leads on to the application's unit tree.
      string role = Regex.Match(page.Body, "m_ExcludedRolesGrid\\$sel\" value=\"(\\d+)\"").Groups[1].Value;
      page = Step(Step(page, "RoleToProfile", "ctl02$m_IncludeRoleButton", "ctl02$m_ExcludedRolesGrid$sel", role), "RoleToProfile", "m_NextButton");
      // The tree's postback argument for the unit is read from its link, whose quotes are
      // HTML-encoded as &#39; and whose text is the unit's name.
      string unit = Regex.Match(page.Body, "m_Tree&#39;,&#39;([^&]*)&#39;\\)\">" + m_name + "U").Groups[1].Value;
      // Posting the tree as the event target, with that argument, selects the unit as a click
      // would.
      page = m_browser.Post(page, null, new Dictionary<string, string> { { "__EVENTTARGET", "ctl00$_mainContentPlaceHolder$m_navigator$ctl01$UnitToProfile$ctl02$m_tree$m_Tree" }, { "__EVENTARGUMENT", unit } });
      // The step's save button stores the unit assignment, and the page it returns is the one kept
      // for the next step.
      Assert.Equal("Przypisanie jednostki dla konta zostało zapisane", AdminBrowser.Messages(page = Step(page, "UnitToProfile", "ctl02$ctl04")));
      page = Step(page, "UnitToProfile", "m_NextButton");

      Assert.Contains("Profil " + m_name, page.Body);
      // Finish redirects to /Default.aspx, which Send does not follow.
      Assert.Equal("/Default.aspx", Step(page, "FinishWizard", "m_FinishButton").Location);
      // One query joins the account, its user row, password, profile, role and unit. It returns
      // the first name, the role symbol and the unit name for the active account in the new
      // application.
      Assert.Equal("Anna|" + m_name + "|" + m_name + "U", VipBackEnd.Scalar("SELECT ACCUSR_FIRST_NAME || '|' || ROL_SYMBOL || '|' || HU_NAME FROM Account JOIN AccountUser ON ACCUSR_ID = ACC_ID " +
        "JOIN AccountPasswordAuthentication ON ACCPWD_ACC_ID = ACC_ID JOIN RoleModuleProfile ON PROF_ACC_ID = ACC_ID JOIN RoleModuleProfile2Role ON P2R_PROF_ID = PROF_ID JOIN RoleModuleRole ON ROLE_ID = P2R_ROLE_ID " +
        "JOIN Profile2UnitProfile2Unit ON P2U_PV_ID = PROF_ID JOIN HierarchyUnit ON HU_ID = P2U_UV_ID WHERE ACC_NAME = @p0 AND ACC_IS_ACTIVE AND PROF_APP_ID = @p1", m_name, app));
    }

    [Fact]
    public void ExportsThePersonHierarchiesToTheFileGiven()
    {
      const string PANEL = "HierarchyImportExportNavigationControl1$ctl00$HierarchyImportExportPanel$";
      // The export writes to this path on the site's machine, which is the machine the test reads
      // it from.
      string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), m_name + ".csv");

      SiteResponse exported = m_browser.Post(m_browser.Get("Pages/Hierarchy/HierarchyImportExport/Default.aspx"), null,
        new Dictionary<string, string> { { PANEL + "ctl02", file }, { PANEL + "ctl04", "Eksport" } });

      Assert.Equal("Hierarchie osób zostały wyeksportowane.", AdminBrowser.Messages(exported));
      // The file holds the seeded administrator's line.
      Assert.Contains("1,,VIP,Administrator,admin,", System.IO.File.ReadAllText(file));
      System.IO.File.Delete(file);
    }

    [Fact]
    public void ImportsAUnitHierarchyFromTheFileGiven()
    {
      const string PANEL = "HierarchyImportExportNavigationControl1$ctl00$HierarchyImportExportPanel$";
      string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), m_name + ".csv");
      var type = Guid.NewGuid();
      // A unit type, two units of it, a hierarchy and its relations: A at the top, B under A (ids as in the exporting database).
      System.IO.File.WriteAllLines(file, new[] { $"{type},Typ {m_name},{m_name.Substring(0, 8)},opis,True",
        $"11,{m_name}A,,{m_name}A,,Kraków,Długa,1,30-001,True,True,{type},{Guid.NewGuid()},0", $"12,{m_name}B,,{m_name}B,,Kraków,Długa,2,30-001,True,True,{type},{Guid.NewGuid()},0",
        $"5,{m_name},True,True", "5,,11", "5,11,12" });

      SiteResponse imported = m_browser.Post(m_browser.Get("Pages/Hierarchy/HierarchyImportExport/Default.aspx"), null,
        new Dictionary<string, string> { { PANEL + "ctl06", file }, { PANEL + "ctl07", "Import" } });

      // The file is deleted before the assertions, so it goes even when they fail.
      System.IO.File.Delete(file);
      Assert.Equal("Hierarchie jednostek zostały zaimportowane.", AdminBrowser.Messages(imported));
      // The query pairs each relation's master and slave units and reports the slave's type.
      Assert.Equal($"Typ {m_name}:{m_name}A>{m_name}B", VipBackEnd.Scalar("SELECT HUT_NAME || ':' || m.HU_NAME || '>' || s.HU_NAME FROM HierarchyUnitHierarchy " +
        "JOIN HierarchyUnitRelation ON HUR_HIERARCHY_ID = HUH_ID JOIN HierarchyUnit m ON m.HU_ID = HUR_MASTER JOIN HierarchyUnit s ON s.HU_ID = HUR_SLAVE JOIN HierarchyUnitType ON HUT_ID = s.HU_TYPE_ID WHERE HUH_NAME = @p0", m_name));
    }

    [Fact]
    public void TheEventReportFindsAnIntegrationEventAndShowsItsDetails()
    {
      // The event is inserted directly under m_name as its account name. Its returned id selects
      // it in the report grid.
      object id = VipBackEnd.Scalar("INSERT INTO IntegrationEvent (IE_IDENTIFIER, IE_DATE, IE_ACCOUNT_NAME, IE_SOURCE, IE_EXCEPTION) VALUES (@p0, now(), @p1, 'Test', 'Brak jednostki') RETURNING IE_ID", Guid.NewGuid(), m_name);
      const string PANEL = "m_navigator$ctl01$EventsSearch$m_searchPanel$";
      SiteResponse found = m_browser.Post(m_browser.Get("Pages/Report/Events.aspx"), null,
        new Dictionary<string, string> { { PANEL + "m_criteriaTemplateContainer$m_login", m_name }, { PANEL + "m_searchButton", "Szukaj" } });

      SiteResponse details = m_browser.Post(found, null, new Dictionary<string, string> { { PANEL + "m_resultGrid$sel", id.ToString() }, { PANEL + "m_selectedItemToolbarContainer$m_Details", "Szczegóły" } });

      Assert.Contains(m_name, details.Body);
      Assert.Contains("Brak jednostki", details.Body);
    }

    [Fact]
    public void CreatesAUnitHierarchy()
    {
      const string NAV = "UnitHierarchyNavControl1$ctl01$";
      SiteResponse edit = m_browser.Post(m_browser.Get("Pages/Hierarchy/HierarchyUnit/Default.aspx"), null,
        new Dictionary<string, string> { { NAV + "HierarchyUnitSearch$m_searchPanel$m_toolbarContainer$m_New", "Nowa hierarchia" } });

      SiteResponse saved = m_browser.Post(edit, null, new Dictionary<string, string> { { NAV + "HierarchyUnitEdit$ctl03", m_name }, { NAV + "HierarchyUnitEdit$ctl04", "Zapisz" } });

      Assert.Equal("Hierarchia została zapisana.", AdminBrowser.Messages(saved));
      Assert.Equal(1L, VipBackEnd.Scalar("SELECT count(*) FROM HierarchyUnitHierarchy WHERE HUH_NAME = @p0", m_name));
    }

    [Fact]
    public void CreatesAUnitOfAPublishedTypeAndRefusesOneWithoutAType()
    {
      var typeId = Guid.NewGuid();
      // A published type inserted directly. Its Guid is what the unit's type drop-down posts.
      VipBackEnd.Execute("INSERT INTO HierarchyUnitType (HUT_ID, HUT_NAME, HUT_SYMBOL, HUT_PUBLISHED) VALUES (@p0, @p1, @p2, true)", typeId, "Typ " + m_name, m_name.Substring(0, 8));
      const string UNIT = "m_navigator$ctl01$UnitEdit$";
      SiteResponse edit = m_browser.Post(m_browser.Get("Pages/Hierarchy/Unit/Default.aspx"), null,
        new Dictionary<string, string> { { "m_navigator$ctl01$UnitSearch$m_searchPanel$m_toolbarContainer$m_New", "Nowa jednostka" } });
      var unit = new Dictionary<string, string> { { UNIT + "m_tabControl$ctl04", m_name }, { UNIT + "m_tabControl$ctl08", "Jednostka " + m_name }, { UNIT + "m_tabControl$ctl20", "Kraków" }, { UNIT + "ctl04", "Zapisz" } };

      // Without a type the save is refused. The same edit page is then posted again with the type
      // filled in.
      Assert.Equal("Nie wybrano typu jednostki.", AdminBrowser.Messages(m_browser.Post(edit, null, unit)));
      unit[UNIT + "m_tabControl$ctl12"] = typeId.ToString();
      m_browser.Post(edit, null, unit);

      // HU_TYPE_ID comes back as a Guid, equal to the type inserted.
      Assert.Equal(typeId, VipBackEnd.Scalar("SELECT HU_TYPE_ID FROM HierarchyUnit WHERE HU_NAME = @p0", "Jednostka " + m_name));
    }

    [Fact]
    public void AssignsAPersonToAUnitOfTheHierarchyTree()
    {
      // One statement makes a published hierarchy with unit A at the top and unit B under A, and
      // returns the hierarchy's id.
      object hierarchy = VipBackEnd.Scalar("WITH h AS (INSERT INTO HierarchyUnitHierarchy (HUH_NAME, HUH_ACTIVATED, HUH_PUBLISHED, HUH_UNIQUE_ID) VALUES (@p0, true, true, @p1) RETURNING HUH_ID), " +
        "u AS (INSERT INTO HierarchyUnit (HU_NAME, HU_UNIQUE_ID, HU_ACTIVE, HU_PUBLISHED) VALUES (@p0 || 'A', @p1, true, true), (@p0 || 'B', @p1, true, true) RETURNING HU_ID, HU_NAME), " +
        "r AS (INSERT INTO HierarchyUnitRelation (HUR_HIERARCHY_ID, HUR_SLAVE) SELECT HUH_ID, HU_ID FROM h, u WHERE HU_NAME = @p0 || 'A' RETURNING HUR_SLAVE) " +
        "INSERT INTO HierarchyUnitRelation (HUR_HIERARCHY_ID, HUR_MASTER, HUR_SLAVE) SELECT HUH_ID, HUR_SLAVE, HU_ID FROM h, r, u WHERE HU_NAME = @p0 || 'B' RETURNING HUR_HIERARCHY_ID", m_name, Guid.NewGuid());
      // The person is the user row, whose id is its account's id.
      object person = VipBackEnd.Scalar("WITH a AS (INSERT INTO Account (ACC_NAME, ACC_IS_ACTIVE) VALUES (@p0, true) RETURNING ACC_ID) " +
        "INSERT INTO AccountUser (ACCUSR_ID, ACCUSR_FIRST_NAME, ACCUSR_SURNAME) SELECT ACC_ID, 'Jan', 'Nowak' FROM a RETURNING ACCUSR_ID", m_name);
      const string NAV = "m_navigator$ctl01$";
      SiteResponse found = m_browser.Post(m_browser.Get("Pages/Hierarchy/WorkPlace/Default.aspx"), null, new Dictionary<string, string>
        { { NAV + "Hierarchia$m_searchPanel$m_criteriaTemplateContainer$m_Name", m_name }, { NAV + "Hierarchia$m_searchPanel$m_searchButton", "Szukaj" } });
      SiteResponse edit = m_browser.Post(found, null, new Dictionary<string, string>
        { { NAV + "Hierarchia$m_searchPanel$m_resultGrid$sel", hierarchy.ToString() }, { NAV + "Hierarchia$m_searchPanel$m_selectedItemToolbarContainer$m_choose", "Wybierz" } });
      // The unit B, a subordinate of A, shows in the tree expanded from A; selecting it posts back to the step.
      string unitB = Regex.Match(edit.Body, "m_Tree&#39;,&#39;([^&]*)&#39;\\)\">\\(\\) " + m_name + "B").Groups[1].Value;
      SiteResponse selected = m_browser.Post(edit, null, new Dictionary<string, string> { { "__EVENTTARGET", "ctl00$_mainContentPlaceHolder$" + NAV + "WorkPlaceEdit$m_Tree" }, { "__EVENTARGUMENT", unitB } });
      // Add opens the person search, which is then run by login name.
      SiteResponse persons = m_browser.Post(m_browser.Post(selected, null, new Dictionary<string, string> { { NAV + "WorkPlaceEdit$ctl05", "Dodaj" } }), null, new Dictionary<string, string>
        { { NAV + "PersonSearch$m_searchPanel$m_criteriaTemplateContainer$m_login", m_name }, { NAV + "PersonSearch$m_searchPanel$m_searchButton", "Szukaj" } });

      m_browser.Post(persons, null, new Dictionary<string, string>
        { { NAV + "PersonSearch$m_searchPanel$m_resultGrid$sel", person.ToString() }, { NAV + "PersonSearch$m_searchPanel$m_selectedItemToolbarContainer$m_choose", "Przypisz" } });

      // The workplace points to the unit relation whose slave is B.
      Assert.Equal(m_name + "B", VipBackEnd.Scalar("SELECT HU_NAME FROM HierarchyPersonWorkPlace JOIN HierarchyUnitRelation ON HUR_ID = HPW_UNIT_RELATION_ID JOIN HierarchyUnit ON HU_ID = HUR_SLAVE WHERE HPW_PERSON_ID = @p0", person));
    }
  }

  /// <summary>
  /// The new-user wizard in a session of its own: its first step takes back the account it last saved in the session.
  /// </summary>
  public class NewUserWizardTests : IClassFixture<AdminBrowser>, IDisposable
  {
    private readonly AdminBrowser m_browser;
    /// <summary>
    /// "h" followed by 8 hex digits of a new Guid. The applications add a leading "0" to it so they
    /// sort onto the first page.
    /// </summary>
    private readonly string m_name = "h" + Guid.NewGuid().ToString("N").Substring(0, 8);

    public NewUserWizardTests(AdminBrowser a_browser)
    {
      m_browser = a_browser;
    }

    // The wizard's application grid shows its first page (by name) only: the applications go from it.
    public void Dispose() => VipBackEnd.Execute("UPDATE RoleModuleApplication SET APP_PUBLISHED = false WHERE APP_NAME LIKE '0' || @p0 || '_'", m_name);

    [Fact]
    public void KeepsTheProfileWhenAnotherApplicationIsAddedBeforeIt()
    {
      // Two applications: the profile is made in the second; going back, the first is added too.
      var apps = VipBackEnd.Scalar("WITH a AS (INSERT INTO RoleModuleApplication (APP_NAME, APP_ACTIVE, APP_PUBLISHED) " +
        "VALUES ('0' || @p0 || 'A', true, true), ('0' || @p0 || 'B', true, true) RETURNING APP_ID) SELECT string_agg(APP_ID::text, ',' ORDER BY APP_ID) FROM a", m_name).ToString().Split(',');
      SiteResponse Step(SiteResponse a_page, string a_step, string a_button, params string[] a_fields) => m_browser.WizardStep(a_page, a_step, a_button, a_fields);

      SiteResponse page = Step(m_browser.Get("Pages/Wizard/NewUserWizard.aspx"), "MainAccountData", "m_NextButton",
        "ctl02$m_AccFirstNameTB", "Ewa", "ctl02$m_AccSurnameTB", "Nowak", "ctl02$m_AccLoginNameTB", m_name, "ctl02$m_AccIdentTB", m_name, "ctl02$m_AccCityTB", "Gdańsk");
      page = Step(Step(page, "UserAttribute", "m_NextButton"), "UserPassword", "m_NextButton",
        "ctl02$m_NewPasswordTB", "Nowe-haslo-7", "ctl02$m_ConfirmedPasswordTB", "Nowe-haslo-7", "ctl02$m_ExpirationDate", DateTime.Today.AddMonths(6).ToString("yyyy-MM-dd"));
      page = Step(Step(page, "UserApplication", "ctl02$m_AddToAppButton", "ctl02$m_NotAssociatedAppsGrid$sel", apps[1]), "UserApplication", "m_NextButton");
      // The profile is made in the second application, B.
      page = Step(page, "NewUserProfile", "m_NextButton", "ctl02$m_AppCb", apps[1], "ctl02$m_ProfNameTb", "Profil " + m_name, "ctl02$m_ProfDateActiveFrom", DateTime.Today.ToString("yyyy-MM-dd"));
      // Return from the role step and then from the profile step leads back to the applications
      // step.
      page = Step(Step(page, "RoleToProfile", "m_returnButton"), "NewUserProfile", "m_returnButton");
      // The first application, A, is added after the profile in B was made, and the wizard moves
      // on.
      Step(Step(page, "UserApplication", "ctl02$m_AddToAppButton", "ctl02$m_NotAssociatedAppsGrid$sel", apps[0]), "UserApplication", "m_NextButton");

      // The account still has exactly one profile in B, neither lost nor made twice.
      Assert.Equal(1L, VipBackEnd.Scalar("SELECT count(*) FROM RoleModuleProfile JOIN Account ON ACC_ID = PROF_ACC_ID WHERE ACC_NAME = @p0 AND PROF_APP_ID = @p1", m_name, int.Parse(apps[1])));
    }
  }
}
