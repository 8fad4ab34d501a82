/*
 * Tests MenuConfigurationProvider, which reads the SpecialPages configuration section and lists
 * reports from the registered IRSManager, and the service that publishes special pages as rights.
 * The configuration file is fixed per application domain, so the reading test writes Config to a
 * temporary file and runs ReadConfiguration in a new domain that uses it. Results come back as
 * string arrays through the domain's data slots. The domain is unloaded and the file deleted even
 * when an assertion fails.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using RentaRel.BusinessPlatform.Menu.Configuration;
using RentaRel.BusinessPlatform.Menu.Services;
using RentaRel.BusinessPlatform.Menu.UrlData;
using RentaRel.BusinessPlatform.ReportDesigner.BusinessLogic;
using RentaRel.BusinessPlatform.ReportDesigner.Contracts;
using RentaRel.Framework;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformMenu {
  [Collection("ObjectBuilder")]
  public class ConfigurationTests {
    /// <summary>
    /// A description can hold one text per language separated by |, as in the first page; the
    /// second page has plain text.
    /// </summary>
    private const string Config = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""SpecialPages"" type=""RentaRel.BusinessPlatform.Menu.Configuration.SpecialPagesConfigurationSection, RentaRel.BusinessPlatform.Menu"" />
  </configSections>
  <SpecialPages>
    <SpecialPages>
      <SpecialPage URL=""~/Pages/RightsMapping.aspx"" DESCRIPTION=""pl:Uprawnienia|en:Rights"" IDENTIFIER=""Rights"" />
      <SpecialPage URL=""~/Pages/AsyncList.aspx"" DESCRIPTION=""Async list"" IDENTIFIER=""AsyncList"" />
    </SpecialPages>
  </SpecialPages>
</configuration>";

    [Fact]
    public void ProviderReadsTheSpecialPagesSectionAndTheReportList() {
      var configFile = Path.GetTempFileName();
      File.WriteAllText(configFile, Config);
      var domain = AppDomain.CreateDomain("menu-configuration", null,
        new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile });
      try {
        domain.DoCallBack(ReadConfiguration);
        // Each page comes back as identifier|URL|description, in file order, with the first
        // description resolved to its English text.
        Assert.Equal(new[] { "Rights|~/Pages/RightsMapping.aspx|Rights", "AsyncList|~/Pages/AsyncList.aspx|Async list" }, (string[])domain.GetData("pages"));
        // No reports while the server is unconfigured, still none from the same provider after it
        // is configured, and one report, /Sales/Q1, from a new provider.
        Assert.Equal(new[] { "0", "0", "1", "/Sales/Q1" }, (string[])domain.GetData("reports"));
      } finally {
        AppDomain.Unload(domain);
        File.Delete(configFile);
      }
    }

    /// <summary>
    /// Static, so the callback delegate carries no test instance into the other domain. The UI
    /// culture is set to en-US first so the English description is chosen.
    /// </summary>
    private static void ReadConfiguration() {
      Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
      var pages = new MenuConfigurationProvider().SpecialPages;
      AppDomain.CurrentDomain.SetData("pages", pages.Select(p => p.Identifier + "|" + p.Url + "|" + p.Description).ToArray());

      var server = new ReportServer();
      // Registered in this domain's ObjectBuilder, which is separate from the test domain's.
      ObjectBuilder.RegisterInstance<IRSManager>(server);
      var unconfigured = new MenuConfigurationProvider();
      var before = unconfigured.Reports.Length;
      // Configuring the server after the first Reports read shows that the provider keeps its
      // first answer.
      server.Configured = true;
      var stillCached = unconfigured.Reports.Length;
      var reports = new MenuConfigurationProvider().Reports;
      AppDomain.CurrentDomain.SetData("reports", new[] { before.ToString(), stillCached.ToString(), reports.Length.ToString(), reports[0].Path });
    }

    [Fact]
    public void ProviderNeedsTheSpecialPagesSection() {
      // The test domain's own configuration has no SpecialPages section, so the constructor
      // throws.
      Assert.Throws<ConfigurationErrorsException>(() => new MenuConfigurationProvider());
    }

    [Fact]
    public void SpecialPagesArePublishedAsRights() {
      var fakes = Fakes.Register();
      fakes.Pages = new[] { new SpecialPage { Identifier = "Rights", Url = "~/Pages/RightsMapping.aspx", Description = "Rights" } };
      var service = new SpecialPagesRightsExternalService();

      // Each special page becomes a right whose key is its identifier, whose name is its
      // description and whose description is its URL.
      var right = Assert.Single(service.Items);
      Assert.Equal(new[] { "Rights", "Rights", "~/Pages/RightsMapping.aspx" }, new[] { right.Key, right.Name, right.Description });
      // A special page's URL data carries the right built from the service id and the page
      // identifier.
      Assert.Equal(Fakes.RightOf(service.Id, "Rights"), new SpecialPageUrlData { Identifier = "Rights" }.Right.Id);
    }

    /// <summary>
    /// Report server whose configured state is the public field; its catalog always holds one
    /// report.
    /// </summary>
    private sealed class ReportServer : IRSManager {
      public bool Configured;
      public bool IsConfigured() => Configured;
      public CatalogElement[] ListChildren() => new[] { new CatalogElement { Name = "Q1", Path = "/Sales/Q1" } };
    }
  }
}
