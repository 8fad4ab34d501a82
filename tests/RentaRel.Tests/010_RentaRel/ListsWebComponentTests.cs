using System;
using System.Linq;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Lists.Web;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Data.Configuration;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Impl.Config;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformListsWeb
{
  public class ListsWebComponentTests
  {
    [Fact]
    public void Initialize_RegistersTheListContextAndTheListDefinitionFormat()
    {
      new ListsWebComponent().Initialize();

      Assert.Equal("CONNECT_STRING", DataContextSettings.GetSettings().GetConnectionStringName("LIST_CONTEXT_NAME"));
      Assert.IsType<ADODataContextFactory>(ObjectBuilder.GetInstance<IDataContextFactory>("LIST_CONTEXT_NAME"));
      Assert.True(VersionServerContentDeserialization.TryDeserialize(typeof(ListDefinition), "<ListDefinition />", new VersionId(Guid.NewGuid()), out var definition));
      Assert.IsType<ListDefinition>(definition);
    }
  }
}
