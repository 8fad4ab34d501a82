/*
 * Checks that the transformation plugin's web component registers its dictionary loader, custom
 * code factory, version server and map extension. It checks this both when the component is called
 * directly and when it is started through the component manager for the Web element.
 */
using System;
using System.Linq;
using RentaRel.BusinessPlatform.TransformationServicesPlugin.Web;
using RentaRel.Framework;
using VTS2.Base.Data.Dictionaries;
using VTS2.Base.Data.Map;
using VTS2.Base.Expression.CustomCode;
using VTS2.Profiles.VBP.Data.Map;
using VTS2.Profiles.VDS;
using VTS2.Profiles.VersionServer.Common;
using System.ComponentModel.Composition.Hosting;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Menu.Web;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Composition.Configuration;
using Xunit;

namespace RentaRel.Tests.TransformationServicesPluginWeb {
  [Collection("ObjectBuilder")]
  public class VtsWebComponentTests {
    [Fact]
    public void StartRegistersTheVtsServicesOnce() {
      var component = new VtsWebComponent();
      component.Initialize();
      // Called twice, so the Single below shows that a second call does not add the map extension
      // again.
      component.Initialize();

      Assert.IsType<QuavazoDictionaryLoader>(ObjectBuilder.GetInstance<IDictionaryLoader>("QuavazoDictionaryLoader"));
      Assert.Same(BusinessParametersCCBase.I, ObjectBuilder.GetInstance<ICustomCodeFactory>("BusinessParams"));
      Assert.IsType<VtsVersionServer>(VtsVersionServerBase.Instance);
      Assert.Single(SchemaMapInPlace.GlobalExtensions.OfType<EdmxQuerySmipExtensionFactory>());
    }

    [Fact]
    public void WebElementStartsWithThePluginAndTheMenuInBin() {
      ApplicationConfigurator.Initialize(new TypeCatalog(typeof(VtsWebComponent), typeof(MenuWebComponent)));
      try {
        // Cleared first, so the check below proves that starting the components set it.
        VtsVersionServerBase.Instance = null;
        // Only the two composed component types are started, for the "Web" element.
        ApplicationComponentManager.InitializeComponents("Web");

        Assert.IsType<VtsVersionServer>(VtsVersionServerBase.Instance);
        Assert.IsType<RentaRel.BusinessPlatform.Menu.Web.BusinessPlatformMenu>(ObjectBuilder.GetInstance<IBusinessPlatformMenu>());
      }
      finally {
        // Always undoes the components and the configurator, so later tests start without them.
        ApplicationComponentManager.TearDownComponents();
        ApplicationConfigurator.CleanUp();
      }
    }
  }
}
