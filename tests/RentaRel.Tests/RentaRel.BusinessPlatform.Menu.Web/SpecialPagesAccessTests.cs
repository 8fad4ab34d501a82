/*
 * Checks SpecialPagesAccess, which decides whether the user may open an address. An address
 * matching a configured special page needs that page's right, formed by Fakes.RightOf from the
 * special pages service id and the page identifier. Other addresses are open.
 */
using System;
using RentaRel.BusinessPlatform.Menu.Configuration;
using RentaRel.BusinessPlatform.Menu.Web.Public.Implementation;
using RentaRel.Tests.BusinessPlatformMenu;
using Xunit;

namespace RentaRel.Tests.MenuWeb {
  [Collection("ObjectBuilder")]
  public class SpecialPagesAccessTests {
    private static readonly Guid SpecialPagesService = new Guid("2E1B28AC-703D-4302-B5C8-696BDBA85EBB");

    [Fact]
    public void SpecialPageIsRefusedWithoutItsRight() {
      var fakes = Fakes.Register();
      fakes.Pages = new[] { new SpecialPage { Url = "/Pages/RightsMapping.aspx", Identifier = "RIGHTS" } };
      var access = new SpecialPagesAccess(fakes);

      // The encoded address is decoded and matched without its query. An address matching no
      // special page is allowed, and once the right is granted the lower-case path is allowed as
      // well.
      Assert.False(access.CheckAccess("%2FPages%2FRightsMapping.aspx%3Fa%3D1"));
      Assert.True(access.CheckAccess("/Pages/Documents.aspx"));
      fakes.Granted.Add(Fakes.RightOf(SpecialPagesService, "RIGHTS"));
      Assert.True(access.CheckAccess("/pages/rightsmapping.aspx"));
    }

    [Fact]
    public void OverlappingSpecialPagesAreDecidedByTheLongestMatch() {
      var fakes = Fakes.Register();
      fakes.Pages = new[] { new SpecialPage { Url = "/Pages/Rights", Identifier = "RIGHTS" }, new SpecialPage { Url = "/Pages/RightsMapping.aspx", Identifier = "MAPPING" } };
      fakes.Granted.Add(Fakes.RightOf(SpecialPagesService, "MAPPING"));

      // /Pages/Rights also prefixes the address, and its right is not granted. Access is still
      // allowed, so the longer MAPPING entry decides.
      Assert.True(new SpecialPagesAccess(fakes).CheckAccess("/Pages/RightsMapping.aspx"));
    }
  }
}
