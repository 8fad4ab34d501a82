/*
 * Drives StartPageRetriever through the Fakes user and rights. The retriever walks its mappings in
 * order and returns the start page of the first mapping that fits the user, or null when none
 * fits.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Menu;
using RentaRel.BusinessPlatform.Menu.UrlData;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformMenu {
  [Collection("ObjectBuilder")]
  public class StartPageTests {
    private static readonly Guid Right = Guid.NewGuid();
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets fresh fakes with no
    /// roles and no granted rights.
    /// </summary>
    private readonly Fakes m_fakes = Fakes.Register();

    private static StartPageMapping Page(string a_role, string a_url) =>
      new RoleStartPageMapping { Role = a_role, StartPage = new CustomUrlData { Url = a_url } };

    [Fact]
    public void StartPageIsChosenByTheUsersRole() {
      // The user's role "clerk" matches the mapping "Clerk", so role names are compared without
      // case.
      m_fakes.UserRoles = new[] { "clerk" };
      var retriever = new StartPageRetriever { Items = new List<StartPageMapping> { Page("Admin", "/admin"), Page("Clerk", "/clerk") } };
      Assert.Equal("/clerk", retriever.GetStartPage().GetUrl());
    }

    /// <summary>
    /// The right mapping wins whenever its right is granted. Without it, Admin beats Clerk only by
    /// coming first. A Guest matches nothing and the result is null, hence the ?. below.
    /// </summary>
    [Theory]
    [InlineData(true, new[] { "Clerk" }, "/by-right")]
    [InlineData(false, new[] { "Clerk", "Admin" }, "/admin")]
    [InlineData(false, new[] { "Guest" }, null)]
    public void FirstMatchingMappingWins(bool a_granted, string[] a_roles, string a_expected) {
      m_fakes.UserRoles = a_roles;
      if (a_granted) {
        m_fakes.Granted.Add(Right);
      }
      var retriever = new StartPageRetriever {
        Items = new List<StartPageMapping> {
          new RightStartPageMapping { RightVersionId = new VersionId(Right), StartPage = new CustomUrlData { Url = "/by-right" } },
          Page("Admin", "/admin"),
          Page("Clerk", "/clerk")
        }
      };
      Assert.Equal(a_expected, retriever.GetStartPage()?.GetUrl());
    }

    [Fact]
    public void NoMappingsGiveNoStartPageAndAnUnknownMappingStopsTheSearch() {
      // With Items left unset there is nothing to match, and the result is null.
      Assert.Null(new StartPageRetriever().GetStartPage());
      // The unknown mapping comes first, so the exception is raised before the Guest mapping is
      // reached.
      var retriever = new StartPageRetriever { Items = new List<StartPageMapping> { new OtherMapping(), Page("Guest", "/guest") } };
      Assert.Throws<NotSupportedException>(() => retriever.GetStartPage());
    }

    private sealed class OtherMapping : StartPageMapping {
    }
  }
}
