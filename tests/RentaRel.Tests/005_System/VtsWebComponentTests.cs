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
using Xunit;

namespace RentaRel.Tests.TransformationServicesPluginWeb {
  [Collection("ObjectBuilder")]
  public class VtsWebComponentTests {
    [Fact]
    public void StartRegistersTheVtsServicesOnce() {
      var component = new VtsWebComponent();
      component.Initialize();
      component.Initialize();

      Assert.IsType<QuavazoDictionaryLoader>(ObjectBuilder.GetInstance<IDictionaryLoader>("QuavazoDictionaryLoader"));
      Assert.Same(BusinessParametersCCBase.I, ObjectBuilder.GetInstance<ICustomCodeFactory>("BusinessParams"));
      Assert.IsType<VtsVersionServer>(VtsVersionServerBase.Instance);
      Assert.Single(SchemaMapInPlace.GlobalExtensions.OfType<EdmxQuerySmipExtensionFactory>());
    }
  }
}
