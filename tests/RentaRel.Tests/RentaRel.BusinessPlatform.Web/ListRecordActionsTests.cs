/*
 * These tests run each list action the way a list's button would: ActionManagerHelper prepares the
 * action data within a ListExecutionContext, and the result is executed as an IAction. Each
 * instance gets a new structure guid, which WithPeople turns into its own PostgreSQL table with
 * three rows and drops afterwards, together with any relatives table. An in-memory version server
 * holds an empty list definition under m_list.Id, which navigation actions target. Results are
 * checked in the tables, in the messages gathered in m_shown, in the session and in the redirect
 * location. Workflows stands in for workflow service interfaces by answering calls through a
 * RealProxy.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.DataModule.DataAccess.Impl;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Lists.Export;
using RentaRel.BusinessPlatform.Lists.Export.Output;
using RentaRel.BusinessPlatform.Lists.Sql;
using RentaRel.BusinessPlatform.Lists.Web.CustomControls;
using RentaRel.BusinessPlatform.Web.Actions;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.ElementViewerConnectors;
using RentaRel.BusinessPlatform.Web.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.Framework;
using RentaRel.Tests.BusinessPlatformFormsWeb;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.UserMessages.Common;
using RentaRel.Tests.BusinessPlatformMenu;
using RentaRel.Tests.RentaRelBusinessPlatformWorkflow;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  /// <summary>The list actions of the site, each prepared for its data as a list's button runs it, on records of a data structure's table (PostgreSQL).</summary>
  [Collection("ObjectBuilder")]
  public class ListRecordActionsTests : ShownMessages {

    /// <summary>
    /// Its table name comes from DataModuleTables.GetTableName, so each test instance works on its
    /// own table.
    /// </summary>
    private readonly Guid m_structure = Guid.NewGuid();
    private readonly InMemoryVersionServer m_versions = new InMemoryVersionServer();
    /// <summary>
    /// An empty definition, saved in the constructor under the name "people" with type "list".
    /// </summary>
    private readonly ListDefinition m_list = new ListDefinition { Id = new VersionId(Guid.NewGuid()) };

    public ListRecordActionsTests() {
      // The default data context uses Npgsql within a scope from SimpleDataContextManager, and
      // records are reached through TableDataAccess.
      Fakes.Register();
      ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>(DataContext.DefaultName);
      ObjectBuilder.RegisterType<IDataContextFactory, NpgsqlDataContextFactory>(DataContext.DefaultName);
      ObjectBuilder.RegisterType<IDataAccess, TableDataAccess>();
      ObjectBuilder.RegisterInstance<IMessageManager>(this);
      ObjectBuilder.RegisterInstance<IVersionServerContent>(m_versions);
      ObjectBuilder.RegisterType<IActionManagerHelper, ActionManagerHelper>();
      m_versions.Save(new VersionInfo { Id = m_list.Id, Name = "people", Type = "list" }, m_list);
    }

    /// <summary>The documents page of a new request.</summary>
    private static DocumentsPage NewPage() {
      // With event validation off, postback events can be raised directly without validation data.
      var page = new DocumentsPage { AppRelativeVirtualPath = "~/Pages/Documents.aspx", EnableEventValidation = false };
      var request = TestWeb.NewRequest("http://localhost/Pages/Documents.aspx");
      // Sets Page's private fields by reflection, so the page's Request and Session come from the
      // new test request.
      typeof(Page).GetField("_context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, request);
      typeof(Page).GetField("_request", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, request.Request);
      return page;
    }

    /// <summary>Runs the action of the data on the list's selected records (of the parent's, for a list on its form), on the page (of a new request when none).</summary>
    private void Run(BaseListActionData a_data, object[] a_selected, Page a_page = null, List a_list = null, object a_parentId = null) {
      // CurrentListGuid is always m_list.Id. The page falls back to a new one, and the list viewer
      // and parent id may stay null.
      var context = new ListExecutionContext { CurrentPage = a_page ?? NewPage(), ListViewer = a_list, SelectedElements = a_selected, CurrentListGuid = m_list.Id, ParentId = a_parentId };
      ((IAction)new ActionManagerHelper().PrepareAction(a_data, context)).Execute();
    }

    /// <summary>Where the last request was redirected.</summary>
    private static string Redirected => System.Web.HttpContext.Current.Response.RedirectLocation;

    /// <summary>Runs the test on people records (NAME) of the structure's own table.</summary>
    private void WithPeople(Action<string, int[]> a_test) {
      // Named after m_structure, so actions that are given this structure's version work on this
      // table.
      var table = DataModuleTables.GetTableName(m_structure);
      WorkflowDatabase.Execute($"CREATE TABLE {table} (ID SERIAL PRIMARY KEY, NAME TEXT, PARENT_ID INT)");
      try {
        // Inserts three names and keeps the ids that RETURNING gives, in insertion order, so the
        // test can select them as ids[0], ids[1] and ids[2].
        var ids = new[] { "Jan", "Piotr", "Ewa" }.Select(n => Convert.ToInt32(WorkflowDatabase.Scalar($"INSERT INTO {table} (NAME) VALUES (@p0) RETURNING ID", n))).ToArray();
        // The test runs inside a data context scope.
        using (SimpleDataContextManager.CreateScoped())
          a_test(table, ids);
      } finally {
        // Clearing the current HttpContext keeps this test's response and redirect out of the next
        // test.
        System.Web.HttpContext.Current = null;
        // The relatives table exists only in the link test, so it is dropped with IF EXISTS.
        WorkflowDatabase.Execute($"DROP TABLE IF EXISTS {table}_RELATIVES; DROP TABLE {table}");
      }
    }

    [Fact]
    public void DeleteRemovesEachSelectedRecordAndTellsOfOneMissing() {
      WithPeople((table, ids) => {
        // The selection mixes an int id, a string id and id 999, which matches no row. Two records
        // are deleted, a not-found message is shown for 999, and the plural message follows while
        // the single-record one is not shown.
        Run(new DeleteActionData {
          Version = new ConstantValue<VersionId>(new VersionId(m_structure)),
          ElementDeletedMessage = new ConstantValue<string>("deleted"), ElementsDeletedMessage = new ConstantValue<string>("all deleted")
        }, new object[] { ids[0], ids[1].ToString(), 999 });

        Assert.Equal(new[] { "Nie znaleziono elementu o i d 999", "all deleted" }, m_shown);
        // Only the third record is left.
        Assert.Equal("Ewa", WorkflowDatabase.Scalar($"SELECT string_agg(NAME, ',') FROM {table}"));
      });
    }

    [Fact]
    public void LinkAndUnlinkPutRecordsInAndOutOfTheListOfTheFormsRecord() {
      WithPeople((table, ids) => {
        // The link table, keyed by the parent id and the linked record's id.
        WorkflowDatabase.Execute($"CREATE TABLE {table}_RELATIVES (PARENT_ID INT, ID INT)");
        // Built for its registrations, after which this class's message manager and version server
        // are registered again.
        new BusinessPlatformListsWeb.ListTests();
        ObjectBuilder.RegisterInstance<IMessageManager>(this);
        ObjectBuilder.RegisterInstance<IVersionServerContent>(m_versions);
        var person = new ConstantValue<VersionId>(new VersionId(m_structure));
        var page = NewPage();
        var list = new List { ID = "relatives", ListId = m_list.Id };
        page.Controls.Add(list);
        // The list's REL_GUID view state entry names the session key that holds the ids to link,
        // as strings. The link runs with an empty selection, so its records come from there.
        list.AddToViewstate("REL_GUID", "chosen");
        page.Session["chosen"] = new[] { ids[1].ToString(), ids[2].ToString() };

        Run(new LinkElementActionData { ParentElementVersion = person, ListDataSource = "PERSON.RELATIVES", ElementsLinkedMessage = new ConstantValue<string>("linked") }, new object[0], page, list, ids[0]);
        // Unlink runs on a new page with the same parent id and removes only the selected record.
        Run(new UnlinkElementActionData { ParentElementVersion = person, ListDataSource = "PERSON.RELATIVES", ElementUnlinkedMessage = new ConstantValue<string>("unlinked") }, new object[] { ids[1] }, a_parentId: ids[0]);

        Assert.Equal(new[] { "linked", "unlinked" }, m_shown);
        // Of the two linked records, only the one that was not unlinked remains under the parent.
        Assert.Equal(ids[2].ToString(), WorkflowDatabase.Scalar($"SELECT string_agg(ID::text, ',') FROM {table}_RELATIVES WHERE PARENT_ID=@p0", ids[0]));
      });
    }

    [Fact]
    public void CompositeRunsItsActionsOnTheSelection() {
      WithPeople((table, ids) => {
        var delete = new DeleteActionData { Version = new ConstantValue<VersionId>(new VersionId(m_structure)), ElementDeletedMessage = new ConstantValue<string>("deleted") };
        // A composite holding a single delete, run on the third record. With one record deleted,
        // the single-record message is shown.
        Run(new CompositeActionData { ActionList = { delete } }, new object[] { ids[2] });

        Assert.Equal(new[] { "deleted" }, m_shown);
        // Ordering by ID checks that exactly the first two rows remain.
        Assert.Equal("Jan,Piotr", WorkflowDatabase.Scalar($"SELECT string_agg(NAME, ',' ORDER BY ID) FROM {table}"));
      });
    }
  
    [Fact]
    public void ExportListPutsTheListsRowsInAFileOfTheSession() {
      var lists = new BusinessPlatformListsWeb.ListTests();
      var listId = lists.People();
      // Adds a NAME column headed "Name" to the stored list definition, so the export has a header
      // and one column.
      ObjectBuilder.GetInstance<IVersionServerContent>().GetValidContent<ListDefinition>(listId).ConfigList.Columns.Add(new VisualColumnDefinition { ColumnName = "NAME", HeaderText = new ConstantValue<string>("Name") });
      ObjectBuilder.RegisterInstance<IMessageManager>(this);
      TestWeb.Security(a_encrypt: false);
      using (SimpleDataContextManager.CreateScoped()) {
        DataContext.Current(SqlDataLoader.LIST_CONTEXT_NAME).ExecuteNonQuery("CREATE TEMP TABLE list_people (\"ID\" int, \"NAME\" varchar(40)); INSERT INTO list_people VALUES (1, 'Jan'), (2, 'Ewa'), (3, 'Hanna')");
        var page = NewPage();
        // ListInitializedManually leaves initialization to the explicit InitializeList call below,
        // which must come before the action runs.
        var list = new List { ID = "people", ListId = listId, ParentId = 0, ListInitializedManually = true, ShowActionDataPanel = false };
        page.Controls.Add(list);
        list.InitializeList(null);

        // Exports every row in CSV with an empty selection, so the range rather than the selection
        // decides the rows.
        Run(new ExportListActionData { ExportRange = ExportListActionData.ExportRanges.All, OutputFormat = new ConstantValue<OutputFileAbstract>(new CsvOutputFile()) }, new object[0], page, list);

        // The file is stored in the session under "list.csv". Its content is decoded with its own
        // encoding and split on either line ending, so the header line is followed by the three
        // names in table order.
        var file = (FileDetails)page.Session["list.csv"];
        Assert.Equal(new[] { "Name", "Jan", "Ewa", "Hanna" }, file.Encoding.GetString(file.Content).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
      }
    }
  
    [Fact]
    public void ActionPanelPostbackRunsTheButtonsActionThroughTheWebElementsActionManager() {
      var listId = new BusinessPlatformListsWeb.ListTests().People();
      // The button's action navigates to the empty list kept in this class's version server.
      var button = new ActionDataButtonDefinition { Id = Guid.NewGuid(), OnClick = new ActionDynamicHandler { ActionData = new NavigateToListActionData {
        List = new ConstantValue<VersionId>(m_list.Id), ActionFilter = new ConstantValue<string>(""), Parameters = new Parameters(), FormOpenType = FormOpenType.Popup } } };
      ObjectBuilder.GetInstance<IVersionServerContent>().GetValidContent<ListDefinition>(listId).ActionPanel.Buttons.Add(button);
      // Composes ListConnector and ActionManagerHelper, so the list's postback resolves its action
      // manager through the Web configuration.
      ApplicationConfigurator.Initialize(new TypeCatalog(typeof(ListConnector), typeof(ActionManagerHelper)));
      ApplicationServicesManager.Configure("Web");
      ApplicationConfigurator.CleanUp();
      TestWeb.Security(a_encrypt: false);
      using (SimpleDataContextManager.CreateScoped()) {
        DataContext.Current(SqlDataLoader.LIST_CONTEXT_NAME).ExecuteNonQuery("CREATE TEMP TABLE list_people (\"ID\" int, \"NAME\" varchar(40))");
        var page = NewPage();
        var list = new List { ID = "people", ListId = listId, ParentId = 0, ListInitializedManually = true, ShowActionDataPanel = false };
        var navigation = new UCBaseControl();
        page.Controls.Add(navigation);
        page.Controls.Add(list);
        // Connects the list to its navigation control before InitializeList, so the connector is
        // in place when the list is initialized.
        ObjectBuilder.GetInstance<IElementViewerConnector<List, ListNavigationData>>().ConnectElement(list, navigation, null);
        list.InitializeList(null);

        // The postback argument is the button's id as a string, which selects that action panel
        // button.
        list.RaisePostBackEvent(button.Id.ToString());

        Assert.Equal($"/list?ListId={m_list.Id}", Redirected);
      }
    }

    [Fact]
    public void NavigationActionsOpenTheRecordsFormOrAListAndAddElementOpensTheFormOnANewRecord_StoredLinkedToTheListsParent() {
      var form = new VersionId(Guid.NewGuid());
      WithPeople((table, ids) => {
        // DestinationElementId overrides the selection: the selected record is ids[0], yet the
        // redirect carries ids[1].
        Run(new NavigateToFormActionData {
          Form = new ConstantValue<VersionId>(form), DestinationElementId = new ConstantValue<int>(ids[1]), Mode = new ConstantValue<DisplayMode>(DisplayMode.Edit), Parameters = new Parameters(), FormOpenType = FormOpenType.Popup
        }, new object[] { ids[0] });
        Assert.Equal($"/form?FormId={form}&ElId={ids[1]}", Redirected);
        // Navigating to a list puts only the ListId in the query.
        Run(new NavigateToListActionData {
          List = new ConstantValue<VersionId>(m_list.Id), ActionFilter = new ConstantValue<string>(""), Parameters = new Parameters(), FormOpenType = FormOpenType.Popup
        }, new object[0]);
        Assert.Equal($"/list?ListId={m_list.Id}", Redirected);

        // With CreateElement set, a row is inserted into the structure's table before the
        // redirect, and the form opens on that row's id, which must be the highest.
        Run(new AddElementActionData {
          Form = new ConstantValue<VersionId>(form), CreateElement = true, CreateElementStructure = new ConstantValue<VersionId>(new VersionId(m_structure)), Parameters = new Parameters(), FormOpenType = FormOpenType.Popup
        }, new object[0]);

        var newId = Convert.ToInt32(WorkflowDatabase.Scalar($"SELECT MAX(ID) FROM {table}"));
        Assert.Equal($"/form?FormId={form}&ElId={newId}", Redirected);
        Assert.True(newId > ids[2]);

        // With a data structure version and a relation path, the new row gets the parent id
        // (ids[0]) in PARENT_ID. The cast to int assumes that row is the only one with that
        // parent.
        Run(new AddElementActionData {
          Form = new ConstantValue<VersionId>(form), CreateElement = true, CreateElementStructure = new ConstantValue<VersionId>(new VersionId(m_structure)), Parameters = new Parameters(), FormOpenType = FormOpenType.Popup,
          DsVersion = new ConstantValue<VersionId>(new VersionId(m_structure)), PrecedentElementRelationPath = "PARENT_ID"
        }, new object[0], a_parentId: ids[0]);
        var childId = (int)WorkflowDatabase.Scalar($"SELECT ID FROM {table} WHERE PARENT_ID=@p0", ids[0]);
        Assert.Contains($"ElId={childId}", Redirected);
      });
    }
  
    [Fact]
    public void DocumentsListViewerShowsTheListOfItsNavigationData() {
      // Built only for its constructor's registrations.
      new ListActionsTests();
      var listId = new BusinessPlatformListsWeb.ListTests().People();
      ApplicationConfigurator.Initialize(new TypeCatalog(typeof(ListConnector)));
      ApplicationServicesManager.Configure("Web");
      ApplicationConfigurator.CleanUp();
      using (SimpleDataContextManager.CreateScoped()) {
        DataContext.Current(SqlDataLoader.LIST_CONTEXT_NAME).ExecuteNonQuery("CREATE TEMP TABLE list_people (\"ID\" int, \"NAME\" varchar(40)); INSERT INTO list_people VALUES (1, 'Jan')");
        var page = NewPage();
        var viewer = new NavigableListViewer { ID = "lv", DisplayInfo = new ListNavigationData { ListId = listId } };
        page.Controls.Add(viewer);
        // Drives Init, Load and PreRender by reflection. Only InitRecursive takes an argument,
        // passed as null.
        foreach (var stage in new[] { "InitRecursive", "LoadRecursive", "PreRenderRecursiveInternal" })
          typeof(Control).GetMethod(stage, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, stage == "InitRecursive" ? new object[] { null } : new object[0]);

        // The viewer's inner view takes its list id from the navigation data, and its context
        // comes from the composed ListConnector.
        Assert.Equal(listId, viewer.View.ListId);
        Assert.IsType<ListConnector>(viewer.View.ContextProvider);
        var html = new System.IO.StringWriter();
        viewer.RenderControl(new HtmlTextWriter(html));
        Assert.Contains("k-grid-wrapper", html.ToString());
      }
    }
  
    /// <summary>The workflow services (a running instance's ticket; the user actions sent) or, for another interface, nothing.</summary>
    internal sealed class Workflows : System.Runtime.Remoting.Proxies.RealProxy {
      /// <summary>
      /// One entry per SendUserAction call: the first, fourth and fifth arguments joined by spaces.
      /// </summary>
      public readonly List<string> Sent = new List<string>();
      /// <summary>
      /// Returned as the third out argument of GetActionTicket.
      /// </summary>
      public WorkflowStateMachine.ExecutionStatus Status = WorkflowStateMachine.ExecutionStatus.Running;
      public Workflows(Type a_type) : base(a_type) { }
      public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage a_message) {
        var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)a_message;
        if (call.MethodName == "GetActionTicket")
          return new System.Runtime.Remoting.Messaging.ReturnMessage(new WorkflowStateMachine.Ticket("Accept", "w1"), new object[] { call.Args[0], null, Status }, 3, null, call);
        if (call.MethodName == "SendUserAction")
          Sent.Add(call.Args[0] + " " + call.Args[3] + " " + call.Args[4]);
        // Any other method, or any other interface, gets null with no out arguments.
        return new System.Runtime.Remoting.Messaging.ReturnMessage(null, null, 0, null, call);
      }
    }

    [Fact]
    public void RunWorkflowSendsTheUserActionToTheSelectedInstance() {
      // One proxy records the user actions sent. A second, unkept proxy answers the instance
      // information interface, where only GetActionTicket returns a value.
      var workflows = new Workflows(typeof(BusinessPlatform.Workflow.Activation.IWorkflowUserAction));
      ObjectBuilder.RegisterInstance((BusinessPlatform.Workflow.Activation.IWorkflowUserAction)workflows.GetTransparentProxy());
      ObjectBuilder.RegisterInstance((BusinessPlatform.Workflow.Activities.Services.IWorkflowInstanceInformation)new Workflows(typeof(BusinessPlatform.Workflow.Activities.Services.IWorkflowInstanceInformation)).GetTransparentProxy());
      var instance = Guid.NewGuid();

      // The instance id is the only selected element, passed as a string. The expected send names
      // that instance.
      Run(new RunWorkflowActionData { ActionType = RunWorkflowType.IdenpendentFromSelection, ActionCode = new ConstantValue<string>("Accept"), Message = new ConstantValue<string>("sent") }, new object[] { instance.ToString() });

      Assert.Equal(new[] { instance + " Accept u1" }, workflows.Sent);
      Assert.Equal(new[] { "sent" }, m_shown);
    }
  }
}
