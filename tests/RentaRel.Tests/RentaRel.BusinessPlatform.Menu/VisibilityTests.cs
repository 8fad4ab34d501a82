/*
 * Evaluates a menu item's visibility formulas against the Fakes user and rights. Role-based values
 * compare the item's roles with the roles of the signed-in user. Rights-based values ask for the
 * right of the item's target. For a list target, that right is read from the list definition
 * stored in the version server. Rights-based values fail when the target is missing or of a kind
 * they do not handle.
 */
using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Menu.Contracts;
using RentaRel.BusinessPlatform.Menu.Definitions;
using RentaRel.BusinessPlatform.Menu.DynamicValues;
using RentaRel.BusinessPlatform.Menu.Resources.Lang;
using RentaRel.BusinessPlatform.Menu.Services;
using RentaRel.BusinessPlatform.Menu.UrlData;
using RentaRel.Framework;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformMenu {
  [Collection("ObjectBuilder")]
  public class VisibilityTests {
    private readonly Fakes m_fakes = Fakes.Register();

    /// <summary>
    /// The formula reads the target from the item's Configuration, so the target must be set on the
    /// same item.
    /// </summary>
    private static bool IsVisible(DynamicValue<bool> a_visibility, IUrlData a_target = null) {
      var item = new MenuItemDefinition { IsVisible = a_visibility, UrlData = a_target };
      return item.IsVisible.GetValue(new FormulaValueContext(item.Configuration));
    }

    /// <summary>
    /// Rows: the match ignores case; one shared role is enough; a signed-out user sees no
    /// role-restricted item even with the role; an item with empty or null roles is shown to
    /// everyone, even signed out.
    /// </summary>
    [Theory]
    [InlineData(new[] { "Admin" }, new[] { "clerk", "admin" }, true, true)]
    [InlineData(new[] { "Admin" }, new[] { "Clerk" }, true, false)]
    [InlineData(new[] { "Admin" }, new[] { "Admin" }, false, false)]
    [InlineData(new string[0], new string[0], false, true)]
    [InlineData(null, new string[0], false, true)]
    public void RoleBasedItemIsShownToUsersWithOneOfItsRoles(string[] a_roles, string[] a_userRoles, bool a_signedIn, bool a_expected) {
      m_fakes.UserRoles = a_userRoles;
      m_fakes.SignedIn = a_signedIn;
      Assert.Equal(a_expected, IsVisible(new RoleBasedDynamicValue(a_roles)));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RightBasedItemFollowsTheRightOfItsTarget(bool a_granted) {
      if (a_granted) {
        // Each expected right is derived through RightOf from the service guid and the key that
        // the target is expected to request.
        m_fakes.Granted.Add(Fakes.RightOf(new Guid(SpecialPagesRightsExternalService.ID), "Rights"));
        // The report's key is its path with forward slashes and no leading separator, so \Sales\Q1
        // becomes "Sales/Q1".
        m_fakes.Granted.Add(Fakes.RightOf(new Guid("B8DC917F-4C90-409b-8347-5B1C5B3D4DB7"), "Sales/Q1"));
      }
      Assert.Equal(a_granted, IsVisible(new RightsBasedFormulaValue(), new SpecialPageUrlData { Identifier = "Rights" }));
      Assert.Equal(a_granted, IsVisible(new RightsBasedFormulaValue(), new ReportUrlData { ReportPath = "\\Sales\\Q1" }));
      // Index 1 is the report's request, because the special page asked first.
      Assert.Equal("Sales/Q1", m_fakes.RightKeys[1]);
    }

    [Fact]
    public void ListItemFollowsTheRightOfTheListDefinition() {
      var server = new InMemoryVersionServer();
      // The same in-memory server answers under both interfaces.
      ObjectBuilder.RegisterInstance<IVersionServerService>(server);
      ObjectBuilder.RegisterInstance<IVersionServerBrowser>(server);
      var guarded = new VersionId(Guid.NewGuid());
      var open = new VersionId(Guid.NewGuid());
      var right = Guid.NewGuid();
      // Orders carries a right in its definition; News has none.
      server.Save(new VersionInfo { Id = guarded, Name = "Orders", Type = "list" }, new ListDefinition { Right = new FixedRight(right) });
      server.Save(new VersionInfo { Id = open, Name = "News", Type = "list" }, new ListDefinition());

      // An ungranted right hides the guarded list, while the list without a right stays visible;
      // granting the guid then shows it.
      Assert.False(IsVisible(new RightsBasedFormulaValue(), new ListUrlData { ListFile = guarded }));
      Assert.True(IsVisible(new RightsBasedFormulaValue(), new ListUrlData { ListFile = open }));
      m_fakes.Granted.Add(right);
      Assert.True(IsVisible(new RightsBasedFormulaValue(), new ListUrlData { ListFile = guarded }));
    }

    [Fact]
    public void RightBasedItemNeedsATargetWithARight() {
      // Without a configuration the value throws a plain Exception with the resource text. A
      // target with no right reports the missing "UrlData" element. A rights-based target of an
      // unhandled kind throws NotSupportedException.
      var noConfiguration = Assert.Throws<Exception>(() => new RightsBasedFormulaValue().GetValue(null));
      Assert.Equal(Menu.KonfiguracjaFormulyNieZostalaUstawiona, noConfiguration.Message);
      var custom = Assert.Throws<Exception>(() => IsVisible(new RightsBasedFormulaValue(), new CustomUrlData { Url = "/x" }));
      Assert.Equal(string.Format(Menu.KonfiguracjaFormulyNieZawieraWymaganegoElementu0, "UrlData"), custom.Message);
      Assert.Throws<NotSupportedException>(() => IsVisible(new RightsBasedFormulaValue(), new OtherRightsBasedUrlData()));
    }

    /// <summary>
    /// Gives a list definition a right that is the same guid whatever the context.
    /// </summary>
    private sealed class FixedRight : DynamicValue<VersionId> {
      private readonly Guid m_right;
      public FixedRight(Guid a_right) { m_right = a_right; }
      protected override VersionId GetValueInternal(IDynamicValueContext a_context) => new VersionId(m_right);
    }

    /// <summary>
    /// Implements IRightsBasedUrlData on a type the rights value has no case for; its right is a
    /// new guid on each read.
    /// </summary>
    private sealed class OtherRightsBasedUrlData : CustomUrlData, IRightsBasedUrlData {
      public VersionId RightsConfigurableVersionId => new VersionId(Guid.NewGuid());
    }
  }
}
