/*
 * Drives a full list control on a web page against a temporary table reached through Npgsql. The
 * constructor registers the list component and its services, and registers the test instance as
 * message manager so shown errors land in m_errors. People saves a list definition into an
 * in-memory version server, Shown builds a page and request around a List control for it, and
 * Rendered runs the page's lifecycle stages by reflection before rendering. HttpContext.Current is
 * set only while Rendered runs and is cleared otherwise, so Shown must come before Rendered.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Configuration;
using RentaRel.BusinessPlatform.Common.Configuration.CssStyle;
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
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.UserMessages.Common;
using RentaRel.Tests.BusinessPlatformMenu;
using RentaRel.Tests.RentaRelBusinessPlatformWorkflow;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformListsWeb
{
  public class ListTests : IMessageManager
  {
    private readonly List<string> m_errors = new List<string>();
    /// <summary>
    /// Only errors are recorded, in the order shown; the other message kinds are ignored and return
    /// the default result.
    /// </summary>
    public UserMessageResult ShowError(string a_text) { m_errors.Add(a_text); return default(UserMessageResult); }
    public UserMessageResult ShowWarning(string a_text) => default(UserMessageResult);
    public UserMessageResult ShowShield(string a_text) => default(UserMessageResult);
    public UserMessageResult ShowInfo(string a_text) => default(UserMessageResult);
    public UserMessageResult ShowQuestion(string a_text) => default(UserMessageResult);

    /// <summary>
    /// Validator that accepts every value and has no masks or patterns.
    /// </summary>
    private sealed class Validator : IDataValidator
    {
      public Dictionary<string, string> Masks { get; } = new Dictionary<string, string>();
      public Dictionary<string, string> Patterns { get; } = new Dictionary<string, string>();
      public void ValidateFieldValue(object a_control, string a_validation, object a_value, bool a_allowShorter) { }
    }

    /// <summary>The site's control styles, none configured.</summary>
    private sealed class NoStyles : CssStyleConfigurationProvider
    {
      protected override CssStyleConfigurationSection Section { get; } = new CssStyleConfigurationSection();
    }

    /// <summary>A page rendered part by part, as within its form.</summary>
    private sealed class FormPage : Page
    {
      /// <summary>
      /// Overridden to do nothing, so controls rendered on their own, outside a server form, do not
      /// throw.
      /// </summary>
      public override void VerifyRenderingInServerForm(Control a_control) { }
    }

    /// <summary>
    /// Field initialisers run before the constructor body, so the fakes are registered before
    /// ListsWebComponent is initialised. Tests grant rights by adding to m_fakes.Granted.
    /// </summary>
    private readonly Fakes m_fakes = Fakes.Register();
    private readonly InMemoryVersionServer m_versions = new InMemoryVersionServer();
    /// <summary>
    /// Request of the last page built by Shown, made current again by Rendered.
    /// </summary>
    private HttpContext m_request;

    public ListTests()
    {
      new ListsWebComponent().Initialize();
      // List queries run through a simple context manager and the Npgsql factory, which the
      // temporary tables in these tests rely on.
      ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>(SqlDataLoader.LIST_CONTEXT_NAME);
      ObjectBuilder.RegisterType<IDataContextFactory, NpgsqlDataContextFactory>(SqlDataLoader.LIST_CONTEXT_NAME);
      ObjectBuilder.RegisterInstance<IDataValidator>(new Validator());
      ObjectBuilder.RegisterInstance<IVersionServerContent>(m_versions);
      ObjectBuilder.RegisterInstance<ICssStyleConfiguration>(new NoStyles());
      // The test instance receives user messages itself, which is how a refused keyword shows up
      // in m_errors.
      ObjectBuilder.RegisterInstance<IMessageManager>(this);
    }

    /// <summary>A list of people, two to a page, with a text filter on their names.</summary>
    internal VersionId People(DynamicValue<VersionId> a_right = null)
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
      // The text filter added below belongs to this group through its GroupId.
      definition.ConfigList.Groups.Add(group);
      // A contains search with LIKE on NAME: typing an matches every name with an anywhere in it.
      definition.ConfigList.FilterFields.Add(new TextFieldSpecificFlavour
      {
        Id = Guid.NewGuid(), GroupId = group.Id, Title = new ConstantValue<string>("Imię"), Column = new FilterFieldTests.Column("NAME", typeof(string)), WildcardSearch = WildcardSearchMode.Contains, CompareOperator = BusinessPlatform.Lists.QueryAbstraction.Restrict.OP.LIKE
      });
      // Saved under type list in the in-memory server registered as version content, so the
      // returned id resolves to this definition.
      m_versions.Save(new VersionInfo { Id = definition.Id, Name = "People", Type = "list" }, definition);
      return definition.Id;
    }

    /// <summary>The list set up on a page requested at the address (its id mode set, as a hosted site's configuration would).</summary>
    internal List Shown(VersionId a_listId, string a_address = "Pages/Documents.aspx")
    {
      // Cleared so that building and initialising the list sees no request left over from an
      // earlier call.
      HttpContext.Current = null;
      // Predictable ids give the list's children ids such as people_ctlView, which the markup
      // assertion relies on.
      var page = new FormPage { ClientIDMode = ClientIDMode.Predictable, EnableEventValidation = false };
      var context = m_request = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, a_address, "", new StringWriter()));
      // A page normally receives its context and request while processing a request; here its
      // private fields are set directly.
      typeof(Page).GetField("_context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, context);
      typeof(Page).GetField("_request", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, context.Request);
      // InitializeList is called right away with ListInitializedManually set. The rights test
      // shows the access check runs during this setup, since a refused list throws out of Shown.
      var list = new List { ID = "people", ListId = a_listId, ParentId = 0, ListInitializedManually = true, ShowActionDataPanel = false };
      page.Controls.Add(list);
      list.InitializeList(null);
      return list;
    }

    /// <summary>The list's markup, after its page ran through init, load and pre-render as the request it was asked in.</summary>
    internal string Rendered(List a_list)
    {
      HttpContext.Current = m_request;
      try
      {
        // These are internal Control methods: InitRecursive takes its naming container, passed as
        // null, and the other two take no argument. They run in init, load, pre-render order.
        foreach (var stage in new[] { "InitRecursive", "LoadRecursive", "PreRenderRecursiveInternal" })
          typeof(Control).GetMethod(stage, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(a_list.Page, stage == "InitRecursive" ? new object[] { null } : new object[0]);
        var html = new StringWriter();
        a_list.RenderControl(new HtmlTextWriter(html));
        return html.ToString();
      }
      finally
      {
        // Cleared even when a stage throws, so no later test inherits this request.
        HttpContext.Current = null;
      }
    }

    /// <summary>
    /// Of Jan, Piotr, Janina, Hanna, Ewa and Stefan, four contain an: ids 1, 3, 4 and 6. With two
    /// to a page, page 2 holds ids 4 and 6, which are Hanna and Stefan.
    /// </summary>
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

        var html = Rendered(list);

        Assert.Equal(4, count);
        Assert.Equal(new[] { "Hanna", "Stefan" }, page.Rows.Cast<DataRow>().Select(r => (string)r["NAME"]));
        // Newlines are removed because . does not match them. The pattern requires the filter
        // panel, the name text box, the search button and the grid wrapper, in that order.
        Assert.Matches("<div id=\"people_ctlView\" class=\"portlet a-filters\">.*<input type=\"text\" name=\"people_ctlView\\$ctl02\\$TextBoxControl\".*people_ctlView\\$m_btSearch.*<div id=\"people\" class=\"k-grid-wrapper\">", html.Replace("\n", ""));
      }
    }

    [Fact]
    public void SearchedKeywordTheColumnDoesNotTakeIsRefused()
    {
      var controller = Shown(People()).Controls.OfType<FilterController>().Single();
      var name = (TextField)controller.Fields.SortedList.Single();
      controller.PrepareList();

      // @Today is refused for the NAME text column while @Me passes. Only the refusal produces a
      // message, and it names the field by its Title.
      name.Text = "@Today";
      Assert.False(controller.ValidateSearchControls());
      name.Text = "@Me";
      Assert.True(controller.ValidateSearchControls());

      Assert.Equal(new[] { string.Format(Localization.AnErrorOccurredInField0KeyWordIsForbidden, "Imię") }, m_errors);
    }

    [Fact]
    public void ListGuardedByARightTheUserLacksIsRefused()
    {
      var right = new VersionId(Guid.NewGuid());
      var listId = People(new ConstantValue<VersionId>(right));

      // Without the right granted, Shown throws before returning; once the right's id is in the
      // granted set, the same list shows.
      var refused = Assert.Throws<UnauthorizedAccessException>(() => Shown(listId));

      Assert.Equal(Localization.AccessDeniedToViewTheList, refused.Message);
      m_fakes.Granted.Add(right.Id);
      Assert.NotNull(Shown(listId));
    }
  }
}
