/*
 * Checks the address that each kind of menu target builds through the Fakes link builders and
 * special-page list, and the UrlType it reports.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Menu;
using RentaRel.BusinessPlatform.Menu.Configuration;
using RentaRel.BusinessPlatform.Menu.Contracts;
using RentaRel.BusinessPlatform.Menu.UrlData;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformMenu {
  [Collection("ObjectBuilder")]
  public class UrlDataTests {
    /// <summary>
    /// A fixed guid so the expected links can be written out as text.
    /// </summary>
    private const string Id = "0f8faa3b-1c2d-4e5f-8a9b-0c1d2e3f4a5b";

    public UrlDataTests() {
      // Set up again for each test. "Home" is stored with a leading ~ and "Empty" with no address,
      // to cover both edge cases.
      Fakes.Register().Pages = new[] {
        new SpecialPage { Identifier = "Rights", Url = "/Pages/RightsMapping.aspx" },
        new SpecialPage { Identifier = "Home", Url = "~/Pages/Home.aspx" },
        new SpecialPage { Identifier = "Empty", Url = "" }
      };
    }

    public static IEnumerable<object[]> Targets() {
      var id = new VersionId(new Guid(Id));
      // Each row holds the target, its expected type and its expected address.
      yield return new object[] { new ListUrlData { ListFile = id }, UrlType.List, "/list?ListId=" + Id };
      // The form's element id comes from its formula, so ConstantNode 7 gives ElId=7.
      yield return new object[] { new FormUrlData { FormFile = id, Formula = new ConstantNode { Constant = 7 } }, UrlType.Form, "/form?FormId=" + Id + "&ElId=7" };
      yield return new object[] { new ProcessUrlData { WorkflowFile = id }, UrlType.Process, "/workflow?WorkflowId=" + Id };
      yield return new object[] { new MicroProcessUrlData { WorkflowFile = id }, UrlType.MicroProcess, "/micro?MicroWorkflowId=" + Id };
      // Backslashes in the report path become forward slashes: \Sales\Q1 gives
      // ReportPath=/Sales/Q1.
      yield return new object[] { new ReportUrlData { ReportPath = "\\Sales\\Q1" }, UrlType.Report, "/report?ReportPath=/Sales/Q1" };
      yield return new object[] { new SpecialPageUrlData { Identifier = "Rights" }, UrlType.SpecialPage, "/Pages/RightsMapping.aspx" };
      yield return new object[] { new CustomUrlData { Url = "http://intranet/help" }, UrlType.Custom, "http://intranet/help" };
      yield return new object[] {
        new DynamicUrlData { UrlFormula = new ConstantNode { Constant = "/computed" }, FormulaConfigurationNodes = new Dictionary<string, object>() },
        UrlType.Dynamic, "/computed"
      };
    }

    [Theory]
    [MemberData(nameof(Targets))]
    public void EachTargetBuildsItsAddress(IUrlData a_target, UrlType a_type, string a_expected) {
      Assert.Equal(a_type, a_target.UrlType);
      Assert.Equal(a_expected, a_target.GetUrl());
    }

    [Fact]
    public void FormWithoutElementFormulaOpensElementMinusOne() {
      // With no Formula set, the element id falls back to -1.
      Assert.Equal("/form?FormId=" + Id + "&ElId=-1", new FormUrlData { FormFile = new VersionId(new Guid(Id)) }.GetUrl());
    }

    /// <summary>
    /// An address starting with ~ is rooted at the site, so "~/Pages/Home.aspx" gives
    /// "/Pages/Home.aspx". An unknown identifier, a case mismatch ("rights" against "Rights") and
    /// an empty address all give an empty string.
    /// </summary>
    [Theory]
    [InlineData("Home", "/Pages/Home.aspx")]
    [InlineData("Missing", "")]
    [InlineData("rights", "")]
    [InlineData("Empty", "")]
    public void SpecialPageAddressIsRootedOrEmpty(string a_identifier, string a_expected) {
      Assert.Equal(a_expected, new SpecialPageUrlData { Identifier = a_identifier }.GetUrl());
    }
  }
}
