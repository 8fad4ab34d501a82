/*
 * Checks the report page's access rule without running the page's constructor. It calls the page's
 * protected access check over an address builder fixed to a given link. A fake rights service
 * records which right keys are asked for and holds the rights that are granted.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.ReportDesigner.Services;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.BusinessPlatform.Web.Controls.Report;
using RentaRel.Framework;
using RentaRel.Tests.BusinessPlatformMenu;
using RentaRel.Tests.RentaRelFrameworkMvc;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  [Collection("ObjectBuilder")]
  public class ReportsTests {
    /// <summary>
    /// Exposes the handler's protected access check to the test.
    /// </summary>
    private class ReportPage : RenderReportHandler {
      public bool Access() => HasPageAccess();
    }

    /// <summary>The report page (behind the site's start-up) at the link, its access checked as the page does before it shows the report.</summary>
    private static bool Access(string a_link) {
      ObjectBuilder.RegisterInstance<IAddressBuilder<ReportNavigationData>>(AddressBuilderTests.At(a_link));
      // GetUninitializedObject skips every constructor, so only what HasPageAccess reads from the
      // registry has to be set up.
      return ((ReportPage)FormatterServices.GetUninitializedObject(typeof(ReportPage))).Access();
    }

    [Fact]
    public void TheReportPageRefusesAnAddressWithoutAReportAndAsksForTheRightToTheReportGiven() {
      TestWeb.Security(a_encrypt: true);
      var rights = Fakes.Register();
      ObjectBuilder.RegisterInstance<IReportAccess>(new ReportAccess());

      // An address with no report path throws before any right is asked for.
      Assert.Throws<Exception>(() => Access("/Pages/RenderReport.aspx"));
      Assert.Empty(rights.RightKeys);

      var link = AddressBuilderTests.At("/Pages/Welcome.aspx").GenerateLink(new ReportNavigationData { ReportPath = "/Sales/Year" });
      Assert.False(Access(link));
      // The report path "/Sales/Year" is asked for as the key "Sales/Year", without its leading
      // slash.
      Assert.Equal(new[] { "Sales/Year" }, rights.RightKeys);
      rights.Granted.Add(rights.GetRight(new Guid("B8DC917F-4C90-409b-8347-5B1C5B3D4DB7"), "Sales/Year"));
      // Granting that right for the same key turns the answer to true.
      Assert.True(Access(link));
    }
  }
}
