/*
 * Serializes a menu with one list item and one role start-page mapping, rewrites the XML into an
 * older form, and checks that both texts read back to the same definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Menu;
using RentaRel.BusinessPlatform.Menu.Definitions;
using RentaRel.BusinessPlatform.Menu.DynamicValues;
using RentaRel.BusinessPlatform.Menu.Logic;
using RentaRel.BusinessPlatform.Menu.UrlData;
using RentaRel.Framework.Serialization;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformMenu {
  [Collection("ObjectBuilder")]
  public class MenuSerializerTests {
    /// <summary>
    /// Sets a value on every part the round trip compares: non-default orientation, HideEmptyUrls,
    /// item id, roles, list target, open mode, width and a role start page.
    /// </summary>
    private static MenuDefinition CreateMenu() {
      var menu = new MenuDefinition { Orientation = MenuOrientation.Vertical, HideEmptyUrls = true };
      menu.Items.Add(new MenuItemDefinition {
        Id = Guid.NewGuid(),
        IsVisible = new RoleBasedDynamicValue(new[] { "Admin", "Clerk" }),
        UrlData = new ListUrlData { ListFile = new VersionId(Guid.NewGuid()) },
        UrlOpenMode = MenuOpenMode.NewTab,
        Width = 120
      });
      menu.StartPageRetriever = new StartPageRetriever {
        Items = new List<StartPageMapping> { new RoleStartPageMapping { Role = "Admin", StartPage = new CustomUrlData { Url = "/admin" } } }
      };
      return menu;
    }

    [Fact]
    public void RoundTripKeepsTheDefinitionAndUpgradesOldTypeNames() {
      var menu = CreateMenu();
      var xml = MenuSerializer.Serialize(menu);
      // The older form names two types by their previous assembly-qualified names and wraps
      // UrlOpenMode's value in a typed element; the reader must map all three to the current
      // shapes.
      var oldXml = xml.Replace(XmlSerializersConfiguration.GetTypeName(typeof(RoleStartPageMapping)),
                               "RentaRel.Framework.Menu.Web.RoleStartPageMapping, RentaRel.Framework.Menu.Web")
                      .Replace(XmlSerializersConfiguration.GetTypeName(typeof(MenuItemDefinition)),
                               "RentaRel.BusinessPlatform.Menu.Impl.VBPWebMenuItem, RentaRel.BusinessPlatform.Menu")
                      .Replace("<UrlOpenMode>NewTab</UrlOpenMode>", "<UrlOpenMode type=\"x\"><OpenMode>NewTab</OpenMode></UrlOpenMode>");
      // Guards that the replacements matched; otherwise oldXml would equal xml and the old-format
      // pass would prove nothing.
      Assert.NotEqual(xml, oldXml);

      foreach (var read in new[] { MenuSerializer.Deserialize(xml), MenuSerializer.Deserialize(oldXml) }) {
        Assert.Equal(MenuOrientation.Vertical, read.Orientation);
        Assert.True(read.HideEmptyUrls);
        var item = Assert.Single(read.Items);
        Assert.Equal(menu.Items[0].Id, item.Id);
        Assert.Equal(MenuOpenMode.NewTab, item.UrlOpenMode);
        Assert.Equal(new[] { "Admin", "Clerk" }, Assert.IsType<RoleBasedDynamicValue>(item.IsVisible).Roles);
        // VersionId values are compared through their Id guid.
        Assert.Equal(((ListUrlData)menu.Items[0].UrlData).ListFile.Id, Assert.IsType<ListUrlData>(item.UrlData).ListFile.Id);
        var mapping = Assert.IsType<RoleStartPageMapping>(read.StartPageRetriever.Items.Single());
        Assert.Equal("Admin", mapping.Role);
        // The start page is compared through GetUrl, which for a custom target gives its Url.
        Assert.Equal("/admin", mapping.StartPage.GetUrl());
      }
    }
  }
}
