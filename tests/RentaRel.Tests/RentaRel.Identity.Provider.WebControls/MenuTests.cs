/*
 * Builds the portal menu from fixed XML text through a MenuXmlProviderBase subclass that returns
 * that text in place of the site's resource. LoadMenuItems fills two dictionaries passed by ref:
 * the menu items keyed by the text of their top-level item, and the page redirects keyed by item
 * Id. The tests check roles, application names, handler addresses and the redirect count, and
 * expect text that breaks the schema to throw MenuItemsValidationException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RentaRel.Identity.Provider.WebControls.Impl;
using RentaRel.Identity.Provider.WebControls.Impl.Caches;
using RentaRel.Identity.Provider.WebControls.Impl.Configuration.Providers.XMLProvider;
using RentaRel.Identity.Provider.WebControls.Impl.Exceptions;
using Xunit;

namespace RentaRel.Tests.RentaRelIdentityProviderWebControls
{
  /// <summary>
  /// The portal menu as the XML provider builds it, from the text the site keeps in its global resource.
  /// </summary>
  public class MenuTests
  {
    /// <summary>
    /// Supplies the text under test and ',' as the separator between roles.
    /// </summary>
    private class TextMenuProvider : MenuXmlProviderBase
    {
      public string Text;
      public override string XmlContent => Text;
      public override char[] XmlSeparator => new[] { ',' };
    }

    /// <summary>
    /// One top-level item, VIP, without an address of its own, holding a single child with an
    /// address and two roles.
    /// </summary>
    private const string Menu =
      "<WebMenuItems><WebMenuItem><Text>VIP</Text><ChildItems>" +
      "<WebMenuItem><Text>Konta</Text><Url>http://127.0.0.1/Account/Web/UserAccounts.aspx</Url><Roles>VIP_USER_EDT, VIP_ADMIN</Roles></WebMenuItem>" +
      "</ChildItems></WebMenuItem></WebMenuItems>";

    [Fact]
    public void MenuIsBuiltFromValidXmlWithRedirectsForItsAddresses()
    {
      var items = new Dictionary<string, Collection<WebMenuItem>>();
      var redirects = new Dictionary<Guid, PageRedirectElement>();

      new TextMenuProvider { Text = Menu }.LoadMenuItems(ref items, ref redirects);

      var accounts = Assert.Single(items["VIP"][0].ChildItems);
      // "VIP_USER_EDT, VIP_ADMIN" splits on ',' into two roles, with no space left on the second.
      Assert.Equal(new[] { "VIP_USER_EDT", "VIP_ADMIN" }, accounts.Roles);
      // A child takes the text of its top-level item as its application name.
      Assert.Equal("VIP", accounts.ApplicationName);
      Assert.True(redirects.ContainsKey(accounts.Id));
    }

    [Fact]
    public void TheRedirectOfAnItemKeepsItsOwnHandlerAddress()
    {
      var items = new Dictionary<string, Collection<WebMenuItem>>();
      var redirects = new Dictionary<Guid, PageRedirectElement>();

      // A HandlerAddress element is inserted just before Roles in the single child.
      new TextMenuProvider { Text = Menu.Replace("<Roles>", "<HandlerAddress>http://127.0.0.1/Kadry/VIP.SignOn</HandlerAddress><Roles>") }.LoadMenuItems(ref items, ref redirects);

      Assert.Equal("http://127.0.0.1/Kadry/VIP.SignOn", redirects[Assert.Single(items["VIP"][0].ChildItems).Id].HandlerAddress);
    }

    [Fact]
    public void TopLevelItemWithoutChildrenIsKeptUnderItsText()
    {
      var items = new Dictionary<string, Collection<WebMenuItem>>();
      var redirects = new Dictionary<Guid, PageRedirectElement>();

      new TextMenuProvider { Text = Menu.Replace("</WebMenuItems>", "<WebMenuItem><Text>Pomoc</Text><Url>http://127.0.0.1/Help.aspx</Url></WebMenuItem></WebMenuItems>") }
        .LoadMenuItems(ref items, ref redirects);

      Assert.Equal("Pomoc", Assert.Single(items["Pomoc"]).ApplicationName);
      // Two redirects, one for the VIP child and one for Pomoc. The VIP item has no address and
      // adds none.
      Assert.Equal(2, redirects.Count);
    }

    [Fact]
    public void MenuOutsideTheSchemaIsRefused()
    {
      var items = new Dictionary<string, Collection<WebMenuItem>>();
      var redirects = new Dictionary<Guid, PageRedirectElement>();
      // Renaming Roles to Role leaves the XML well formed but outside the schema.
      var provider = new TextMenuProvider { Text = Menu.Replace("<Roles>", "<Role>").Replace("</Roles>", "</Role>") };

      Assert.Throws<MenuItemsValidationException>(() => provider.LoadMenuItems(ref items, ref redirects));
    }
  }
}
