/*
 * Checks what ListsWebComponent.Initialize registers: the connection string name of the list
 * context, its data context factory, and a deserializer that turns a stored ListDefinition element
 * back into a definition. The second class round-trips a RestrictionsList through Serialize and
 * Deserialize. Columns are stored by name and resolved again when the list is read.
 */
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
      // Even an empty ListDefinition element deserializes, and the result has the requested type.
      Assert.True(VersionServerContentDeserialization.TryDeserialize(typeof(ListDefinition), "<ListDefinition />", new VersionId(Guid.NewGuid()), out var definition));
      Assert.IsType<ListDefinition>(definition);
    }
  }
}

namespace RentaRel.Tests.BusinessPlatformListsWeb
{
  using System.Collections.Generic;
  using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
  using RentaRel.BusinessPlatform.Lists.QueryAbstraction;
  using RentaRel.BusinessPlatform.Lists.Web.Filters;

  public class RestrictionsListTests
  {
    /// <summary>
    /// Column whose name can be set; its data type is always string.
    /// </summary>
    private sealed class Column : IColumn
    {
      public string Name { get; set; }
      public string DataType => typeof(string).AssemblyQualifiedName;
      public string DataBindingDataField => Name;
    }

    [Fact]
    public void SavedRestrictions_ComeBackOnTheListsColumns()
    {
      var pesel = new Column { Name = "PESEL" };
      var list = new RestrictionsList { ["pesel"] = new List<Restrict> { new Restrict(pesel, "850101%", Restrict.OP.LIKE) } };
      var listId = Guid.NewGuid();

      // The resolver receives the stored column name and the list id, and returns the column only
      // for PESEL on this list.
      var read = RestrictionsList.Deserialize((name, id) => name == "PESEL" && id == listId ? pesel : null, list.Serialize(), listId);

      var restrict = read["pesel"].Single();
      // Same instance, not an equal copy: the restrict's subject is whatever the resolver
      // returned.
      Assert.Same(pesel, restrict.Subject);
      Assert.Equal("850101%", restrict.Value);
      Assert.Equal(Restrict.OP.LIKE, restrict.Operator);
    }
  }
}
