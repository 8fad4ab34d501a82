/*
 * Builds the composition from the assemblies of the site's parts. It then configures the Web
 * element's services, starts its components, and checks which implementation each service
 * interface resolves to. Services are configured before the components start. The components are
 * torn down before the configurator is cleaned up.
 */
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.DataModule.DataAccess.Impl;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Web;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.BusinessPlatform.Forms.Web.Contracts.Implementation;
using RentaRel.BusinessPlatform.Lists.Web;
using RentaRel.BusinessPlatform.Menu.Web;
using RentaRel.BusinessPlatform.Menu.Web.Public;
using RentaRel.BusinessPlatform.Menu.Web.Public.Implementation;
using RentaRel.BusinessPlatform.TransformationServicesPlugin.Web;
using RentaRel.BusinessPlatform.Web.Actions;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using VTS2.Base.Data.Dictionaries;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  [Collection("ObjectBuilder")]
  public class WebElementStartTests {
    [Fact]
    public void TheWebElementsComponentsOfTheSitesPartsAreFoundByTheirMetadataAndStarted() {
      // Each listed type stands for its whole assembly, whose AssemblyCatalog brings in every part
      // it holds.
      var parts = new AggregateCatalog(new[] {
        typeof(ActionManagerHelper), typeof(VtsWebComponent), typeof(ListsWebComponent), typeof(MenuWebComponent), typeof(FormsWebComponent),
        typeof(BusinessPlatform.Forms.ControlsComponent), typeof(DataModuleComponent), typeof(BusinessPlatform.DictionaryProvider.DictionariesComponent),
        typeof(BusinessPlatform.Lists.ListsServiceContractComponent), typeof(BusinessPlatform.Common.Web.CommonWebComponent),
        typeof(BusinessPlatform.BusinessServices.BusinessServicesComponent)
      }.Select(t => new AssemblyCatalog(t.Assembly)));
      // The menu fakes are registered before the composition starts.
      Tests.BusinessPlatformMenu.Fakes.Register();
      // The list context starts out with the simple manager. The assertion below expects the web
      // manager in its place, so starting the components replaces this registration.
      ObjectBuilder.RegisterType<Framework.Data.IDataContextManager, Framework.Data.SimpleDataContextManager>(BusinessPlatform.Lists.Sql.SqlDataLoader.LIST_CONTEXT_NAME);
      ApplicationConfigurator.Initialize(parts);
      try {
        ApplicationServicesManager.Configure("Web");
        // Components start only after the services are configured under the same element name.
        ApplicationComponentManager.InitializeComponents("Web");

        Assert.IsType<SpecialPagesAccess>(ObjectBuilder.GetInstance<ISpecialPagesAccess>());
        Assert.IsType<FormRights>(ObjectBuilder.GetInstance<IFormRights>());
        Assert.IsType<VTS2.Profiles.VDS.QuavazoDictionaryLoaderFactory>(ObjectBuilder.GetInstance<IDictionaryLoaderFactory>());
        // The list context name selects a named registration, separate from the default
        // IDataContextManager.
        Assert.IsType<Framework.Data.Web.WebDataContextManager>(ObjectBuilder.GetInstance<Framework.Data.IDataContextManager>(BusinessPlatform.Lists.Sql.SqlDataLoader.LIST_CONTEXT_NAME));
        // The same helper class also serves IActionManager.
        Assert.IsType<ActionManagerHelper>(ObjectBuilder.GetInstance<IActionManager>());
        Assert.IsType<TableDataAccess>(ObjectBuilder.GetInstance<IDataAccess>());
        Assert.IsType<BusinessPlatform.Web.Formula.FormsFormulaConfigurationFiller>(ObjectBuilder.GetInstance<IFormulaConfigurationFiller>());
        Assert.IsType<VersionServer.Impl.CachedVersionServer>(ObjectBuilder.GetInstance<VersionServer.IVersionServerContent>());
      } finally {
        // FormsWeb's tear-down empties TEMP_FILE on the site's CONNECT_STRING, which the tests' config lacks; the
        // failing component is already off the stack, so the rest is torn down by the second call.
        try { ApplicationComponentManager.TearDownComponents(); } catch (ApplicationComponentException) { ApplicationComponentManager.TearDownComponents(); }
        // Cleaning up after the tear-down keeps the next test of the collection from inheriting
        // these registrations.
        ApplicationConfigurator.CleanUp();
      }
    }
  }
}
