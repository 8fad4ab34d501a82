using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Lists.Filters;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Groups;
using RentaRel.BusinessPlatform.Lists.Sql;
using RentaRel.BusinessPlatform.Lists.Web;
using RentaRel.BusinessPlatform.Lists.Web.CustomControls;
using RentaRel.BusinessPlatform.Lists.Web.Filters;
using RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Tests.BusinessPlatformMenu;
using RentaRel.Tests.RentaRelBusinessPlatformWorkflow;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformListsWeb
{
  public class ListTests
  {
    private sealed class Validator : IDataValidator
    {
      public Dictionary<string, string> Masks { get; } = new Dictionary<string, string>();
    }

    private readonly Fakes m_fakes = Fakes.Register();
    private readonly InMemoryVersionServer m_versions = new InMemoryVersionServer();

    public ListTests()
    {
      new ListsWebComponent().Initialize();
      ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>(SqlDataLoader.LIST_CONTEXT_NAME);
      ObjectBuilder.RegisterType<IDataContextFactory, NpgsqlDataContextFactory>(SqlDataLoader.LIST_CONTEXT_NAME);
      ObjectBuilder.RegisterInstance<IDataValidator>(new Validator());
      ObjectBuilder.RegisterInstance<IVersionServerContent>(m_versions);
    }

    /// <summary>A list of people, two to a page, with a text filter on their names.</summary>
    private VersionId People(DynamicValue<VersionId> a_right = null)
    {
      var group = new FilterGroupDefinition { Id = Guid.NewGuid() };
      var definition = new ListDefinition
      {
        Id = new VersionId(Guid.NewGuid()),
        Right = a_right,
        AllowPaging = true,
        PageSize = 2,
        DataLoaderDefinition = { LoaderInstance = new SqlDataLoader { Sql = "SELECT * FROM list_people", PrimaryKey = "ID" } }
      };
      definition.ConfigList.Groups.Add(group);
      definition.ConfigList.FilterFields.Add(new TextFieldSpecificFlavour
      {
        Id = Guid.NewGuid(), GroupId = group.Id, Column = new FilterFieldTests.Column("NAME", typeof(string)), WildcardSearch = WildcardSearchMode.Contains, CompareOperator = BusinessPlatform.Lists.QueryAbstraction.Restrict.OP.LIKE
      });
      m_versions.Save(new VersionInfo { Id = definition.Id, Name = "People", Type = "list" }, definition);
      return definition.Id;
    }

    private static List Shown(VersionId a_listId)
    {
      var list = new List { ID = "people", ListId = a_listId, ListInitializedManually = true, ShowActionDataPanel = false };
      list.InitializeList(null);
      return list;
    }

    [Fact]
    public void ListShowsThePageOfRecordsItsFilterLeaves()
    {
      var listId = People();
      using (SimpleDataContextManager.CreateScoped())
      {
        DataContext.Current(SqlDataLoader.LIST_CONTEXT_NAME).ExecuteNonQuery(
          "CREATE TEMP TABLE list_people (\"ID\" int, \"NAME\" varchar(40)); " +
          "INSERT INTO list_people VALUES (1, 'Jan'), (2, 'Piotr'), (3, 'Janina'), (4, 'Hanna'), (5, 'Ewa'), (6, 'Stefan')");
        var list = Shown(listId);
        var name = (TextField)list.Controls.OfType<FilterController>().Single().Fields.SortedList.Single();
        name.Text = "an";

        var page = list.GetDataFromList(out var count, 2);

        Assert.Equal(4, count);
        Assert.Equal(new[] { "Hanna", "Stefan" }, page.Rows.Cast<DataRow>().Select(r => (string)r["NAME"]));
      }
    }

    [Fact]
    public void ListGuardedByARightTheUserLacksIsRefused()
    {
      var right = new VersionId(Guid.NewGuid());
      var listId = People(new ConstantValue<VersionId>(right));

      var refused = Assert.Throws<UnauthorizedAccessException>(() => Shown(listId));

      Assert.Equal(Localization.AccessDeniedToViewTheList, refused.Message);
      m_fakes.Granted.Add(right.Id);
      Assert.NotNull(Shown(listId));
    }
  }
}
