/*
 * Runs the menu's integrity check with menus saved in an in-memory version server, where the check
 * and DefaultMenu.Get read each saved menu's default flag.
 */
using System;
using System.Linq;
using RentaRel.archITekt.Core.Integrity;
using RentaRel.BusinessPlatform.Menu;
using RentaRel.BusinessPlatform.Menu.Definitions;
using RentaRel.BusinessPlatform.Menu.DynamicValues;
using RentaRel.Framework;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformMenu {
  [Collection("ObjectBuilder")]
  public class MenuDefinitionTests {
    /// <summary>
    /// Saves an empty menu under the menu version type, with its default attribute written as
    /// "True" or "False" by bool.ToString, and returns its guid so messages can be matched.
    /// </summary>
    private static Guid SaveMenu(InMemoryVersionServer a_server, string a_name, bool a_default) {
      var version = new VersionInfo { Id = new VersionId(Guid.NewGuid()), Name = a_name, Type = DefaultMenu.MenuVersionType };
      version.Attributes[DefaultMenu.DefaultAttribute] = a_default.ToString();
      a_server.Save(version, new MenuDefinition());
      return version.Id.Id;
    }

    [Fact]
    public void CheckAllowsOneDefaultMenuAndRolesMustBeGiven() {
      var server = new InMemoryVersionServer();
      ObjectBuilder.RegisterInstance<IVersionServerBrowser>(server);
      var main = SaveMenu(server, "Main", true);
      SaveMenu(server, "Other", false);
      var menu = new MenuDefinition();
      menu.Items.Add(new MenuItemDefinition { IsVisible = new RoleBasedDynamicValue(new[] { "Admin" }) });

      // With one default menu and an item holding one role, the check finds nothing, and
      // DefaultMenu.Get returns that menu.
      Assert.Empty(menu.Check(new IntegrityContext()));
      Assert.Equal(main, DefaultMenu.Get().Id);

      // A second default menu plus a nested item with no roles must give exactly two errors: the
      // check walks child items and names both defaults as Name(guid).
      var second = SaveMenu(server, "Second", true);
      menu.Items[0].Items.Add(new MenuItemDefinition { IsVisible = new RoleBasedDynamicValue(new string[0]) });
      var errors = menu.Check(new IntegrityContext());

      Assert.Equal(2, errors.Count);
      Assert.All(errors, e => Assert.Equal(IntegrityCheckStatus.Error, e.Status));
      Assert.Contains(errors, e => e.Message.Contains("Roles"));
      Assert.Contains(errors, e => e.Message.Contains($"Main({main})") && e.Message.Contains($"Second({second})"));
    }
  }
}
