using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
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
    private readonly IdentityProviderSite m_site = new IdentityProviderSite();
    private string m_cookie;

    public AdminBrowser()
    {
      SiteResponse page = Get("VIP.SignOn");
      page = Post(page, "SignOn.ashx", new Dictionary<string, string>());
      page = Post(page, null, new Dictionary<string, string> { { "m_logOnControl$UserName", "admin" }, { "m_logOnControl$Password", "Vip-admin-1" }, { "m_logOnControl$LoginButton", "Log on" } });
      Home = Post(Post(page, null, new Dictionary<string, string>()), null, new Dictionary<string, string>());
    }

    public SiteResponse Home { get; }

    public void Dispose() => System.IO.Directory.Delete(m_site.Dir, true);

    public SiteResponse Get(string a_url) => Send(a_url, null);

    /// <summary>Posts the page's form with its hidden fields and the given ones (names after the content prefix).</summary>
    public SiteResponse Post(SiteResponse a_page, string a_url, IDictionary<string, string> a_fields)
    {
      var form = Regex.Matches(a_page.Body, "<input type=\"hidden\"[^>]*>").Cast<Match>()
                      .ToDictionary(a_m => Regex.Match(a_m.Value, "name=\"([^\"]*)\"").Groups[1].Value, a_m => HttpUtility.HtmlDecode(Regex.Match(a_m.Value, "value=\"([^\"]*)\"").Groups[1].Value));
      // As a browser does: each drop-down posts its selected option.
      foreach (Match select in Regex.Matches(a_page.Body, "<select name=\"([^\"]*)\"(?:(?!</select>).)*?<option selected=\"selected\" value=\"([^\"]*)\"", RegexOptions.Singleline))
        form[select.Groups[1].Value] = HttpUtility.HtmlDecode(select.Groups[2].Value);
      foreach (var field in a_fields)
        form[field.Key.StartsWith("m_logOnControl") ? field.Key : "ctl00$_mainContentPlaceHolder$" + field.Key] = field.Value;
      string action = HttpUtility.HtmlDecode(Regex.Match(a_page.Body, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
      // A page's own form posts to its address relative to its folder.
      return Send(a_url ?? (Regex.IsMatch(action, "^(https?:|/)") ? action : m_path.Substring(0, m_path.LastIndexOf('/') + 1) + action.TrimStart('.', '/')), form);
    }

    private string m_path;

    private SiteResponse Send(string a_url, IDictionary<string, string> a_form)
    {
      m_path = Regex.Replace(HttpUtility.HtmlDecode(a_url), "^(https?://[^/]+)?[./]*", "");
      SiteResponse response = m_site.Host.Request(m_path, m_cookie, a_form, null);
      m_cookie = response.Cookie ?? m_cookie;
      // The pages' navigation answers a move with a plain redirect to the next step.
      return response.Status == 302 && response.Location.Contains("?nav=") ? Send(response.Location, null) : response;
    }

    public static string Messages(SiteResponse a_page) => string.Join("|", Regex.Matches(a_page.Body, "class=\"CSS_(?:Error|Info|Warning)\">([^<]*)").Cast<Match>().Select(a_m => HttpUtility.HtmlDecode(a_m.Groups[1].Value)));
  }

  public class AdminPagesTests : IClassFixture<AdminBrowser>
  {
    private readonly AdminBrowser m_browser;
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
      Assert.Equal(17, pages.Count);
      foreach (string page in pages)
      {
        SiteResponse response = m_browser.Get(page);
        Assert.True(response.Status == 200 && response.Body.Contains("_mainContentPlaceHolder_") && !response.Body.Contains("Exception"), page);
      }
    }

    [Fact]
    public void CreatesAUserAccountAndRefusesAnInvalidLogin()
    {
      const string NAV = "m_navigator$ctl01$UserAccountEdit$";
      const string DETAILS = NAV + "m_accDetailsTab$ctl04$";
      SiteResponse edit = m_browser.Post(m_browser.Get("Pages/Account/UserAccounts.aspx"), null,
        new Dictionary<string, string> { { "m_navigator$ctl01$UserAccountSearch$m_searchPanel$m_toolbarContainer$m_NewButton", "Nowe" } });
      var account = new Dictionary<string, string> { { DETAILS + "m_AccFirstNameTB", "Jan" }, { DETAILS + "m_AccSurnameTB", "Kowalski" }, { DETAILS + "m_AccCityTB", "Kraków" }, { NAV + "m_saveButton", "Zapisz" } };

      account[DETAILS + "m_AccLoginNameTB"] = account[DETAILS + "m_AccIdentTB"] = m_name + "-x";
      Assert.Equal("Nieprawidłowa nazwa użytkownika.", AdminBrowser.Messages(m_browser.Post(edit, null, account)));
      account[DETAILS + "m_AccLoginNameTB"] = account[DETAILS + "m_AccIdentTB"] = m_name;
      Assert.Equal("Konto zostało utworzone..", AdminBrowser.Messages(m_browser.Post(edit, null, account)));

      Assert.Equal(1L, VipBackEnd.Scalar("SELECT count(*) FROM Account WHERE ACC_NAME IN (@p0, @p1)", m_name, m_name + "-x"));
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
    public void CreatesAUnitType()
    {
      const string TYPE = "UnitTypeNavControl1$ctl01$UnitTypeEdit$";
      SiteResponse edit = m_browser.Post(m_browser.Get("Pages/Hierarchy/UnitType/Default.aspx"), null,
        new Dictionary<string, string> { { "UnitTypeNavControl1$ctl01$UnitTypeSearch$m_searchPanel$m_toolbarContainer$m_New", "Nowy typ" } });

      edit = m_browser.Post(edit, null, new Dictionary<string, string> { { TYPE + "ctl02", "Typ " + m_name }, { TYPE + "ctl03", m_name.Substring(0, 8) }, { TYPE + "ctl06", "Zapisz" } });
      Assert.Equal("Typ jednostki został zapisany.", AdminBrowser.Messages(edit));
      Assert.Equal(m_name.Substring(0, 8), VipBackEnd.Scalar("SELECT HUT_SYMBOL FROM HierarchyUnitType WHERE HUT_NAME = @p0", "Typ " + m_name));
    }

    [Fact]
    public void CreatesAUnitOfAPublishedTypeAndRefusesOneWithoutAType()
    {
      var typeId = Guid.NewGuid();
      VipBackEnd.Execute("INSERT INTO HierarchyUnitType (HUT_ID, HUT_NAME, HUT_SYMBOL, HUT_PUBLISHED) VALUES (@p0, @p1, @p2, true)", typeId, "Typ " + m_name, m_name.Substring(0, 8));
      const string UNIT = "m_navigator$ctl01$UnitEdit$";
      SiteResponse edit = m_browser.Post(m_browser.Get("Pages/Hierarchy/Unit/Default.aspx"), null,
        new Dictionary<string, string> { { "m_navigator$ctl01$UnitSearch$m_searchPanel$m_toolbarContainer$m_New", "Nowa jednostka" } });
      var unit = new Dictionary<string, string> { { UNIT + "m_tabControl$ctl04", m_name }, { UNIT + "m_tabControl$ctl08", "Jednostka " + m_name }, { UNIT + "m_tabControl$ctl20", "Kraków" }, { UNIT + "ctl04", "Zapisz" } };

      Assert.Equal("Nie wybrano typu jednostki.", AdminBrowser.Messages(m_browser.Post(edit, null, unit)));
      unit[UNIT + "m_tabControl$ctl12"] = typeId.ToString();
      m_browser.Post(edit, null, unit);

      Assert.Equal(typeId, VipBackEnd.Scalar("SELECT HU_TYPE_ID FROM HierarchyUnit WHERE HU_NAME = @p0", "Jednostka " + m_name));
    }
  }
}
