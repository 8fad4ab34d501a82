/*
 * Renders the application menu for a request that names its menu in the query string. A menu of
 * two items, each visible to one role, is serialised into an in-memory version server registered
 * both as content and as browser. The fake user holds only the clerk role, so only the Orders item
 * must come out, as a link opening in a new tab. The chosen menu's id must also be kept in the
 * session.
 */
using System;
using System.Linq;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Menu;
using RentaRel.BusinessPlatform.Menu.Definitions;
using RentaRel.BusinessPlatform.Menu.DynamicValues;
using RentaRel.BusinessPlatform.Menu.Logic;
using RentaRel.BusinessPlatform.Menu.UrlData;
using RentaRel.BusinessPlatform.Menu.Web;
using RentaRel.Framework;
using RentaRel.Tests.BusinessPlatformMenu;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.MenuWeb {
  [Collection("ObjectBuilder")]
  public class MenuRenderingTests {
    /// <summary>
    /// Item visible only to the given role, linking to a custom URL that opens in a new tab.
    /// </summary>
    private static MenuItemDefinition Item(string a_text, string a_role, string a_url) => new MenuItemDefinition {
      Id = Guid.NewGuid(), Text = new ConstantValue<string>(a_text), IsVisible = new RoleBasedDynamicValue(new[] { a_role }),
      UrlData = new CustomUrlData { Url = a_url }, UrlOpenMode = MenuOpenMode.NewTab
    };

    [Fact]
    public void MenuChosenInTheQueryIsRenderedWithTheItemsOfTheUsersRole() {
      var fakes = Fakes.Register();
      fakes.UserRoles = new[] { "clerk" };
      var server = new InMemoryVersionServer();
      ObjectBuilder.RegisterInstance<IVersionServerContent>(server);
      ObjectBuilder.RegisterInstance<IVersionServerBrowser>(server);
      new MenuWebComponent().Initialize();
      var menu = new MenuDefinition();
      menu.Items.Add(Item("Orders", "Clerk", "/orders"));
      menu.Items.Add(Item("Rights", "Admin", "/rights"));
      var id = new VersionId(Guid.NewGuid());
      server.Save(new VersionInfo { Id = id, Name = "Main", Type = "menu" }, MenuSerializer.Serialize(menu));
      TestWeb.Security();
      TestWeb.NewRequest("http://localhost/Pages/Welcome.aspx?MenuId=" + id.Id);

      var items = ObjectBuilder.GetInstance<IBusinessPlatformMenu>().GetApplicationMenu().Items.ToList();

      // The user's role is clerk while the item names Clerk, so roles match regardless of case;
      // NewTab comes out as target='_blank'.
      Assert.Equal("<a target='_blank' href='/orders' class='k-link' >Orders</a>", Assert.Single(items).Text);
      // The menu id from the query is remembered in the session under CurrentMenuSessionKey.
      Assert.Equal(id.Id, System.Web.HttpContext.Current.Session["CurrentMenuSessionKey"]);
    }
  }
}
