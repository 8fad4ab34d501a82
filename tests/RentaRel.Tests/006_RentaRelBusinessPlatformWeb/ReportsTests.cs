using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.ReportDesigner.Services;
using RentaRel.BusinessPlatform.Web.Controls.Pages.PageHandlers;
using RentaRel.Framework;
using RentaRel.Tests.RentaRelFrameworkMvc;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  [Collection("ObjectBuilder")]
  public class ReportsTests : IReportAccess {
    private class ReportPage : RenderReportHandler {
      public bool Access() => HasPageAccess();
    }

    private readonly List<string> m_asked = new List<string>();

    public bool CheckAccess(string a_reportPath) {
      m_asked.Add(a_reportPath);
      return false;
    }

    /// <summary>The report page (behind the site's start-up) at the link, its access checked as the page does before it shows the report.</summary>
    private static bool Access(string a_link) {
      ObjectBuilder.RegisterInstance<IAddressBuilder<ReportNavigationData>>(AddressBuilderTests.At(a_link));
      return ((ReportPage)FormatterServices.GetUninitializedObject(typeof(ReportPage))).Access();
    }

    [Fact]
    public void TheReportPageRefusesAnAddressWithoutAReportAndAsksForTheRightToTheReportGiven() {
      TestWeb.Security(a_encrypt: true);
      ObjectBuilder.RegisterInstance<IReportAccess>(this);

      Assert.Throws<Exception>(() => Access("/Pages/RenderReport.aspx"));
      Assert.Empty(m_asked);

      var link = AddressBuilderTests.At("/Pages/Welcome.aspx").GenerateLink(new ReportNavigationData { ReportPath = "/Sales/Year" });
      Assert.False(Access(link));
      Assert.Equal(new[] { "/Sales/Year" }, m_asked);
    }
  }
}
