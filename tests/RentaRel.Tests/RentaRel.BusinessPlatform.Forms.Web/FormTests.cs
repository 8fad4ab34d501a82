/*
 * Runs the forms web viewer end to end against a real PostgreSQL table. The constructor registers
 * data access, validation, formula, style, rights and version-server services in ObjectBuilder.
 * Form definitions are saved into an in-memory version server, and WithPerson creates the
 * structure's table around one inserted record. Shown drives a page through WebForms' private
 * lifecycle stages by reflection. A first request renders and keeps its view state in m_viewState
 * and its markup in m_html, and a later call with a typed name loads that state back as a
 * postback. The class is its own message manager, so the warnings the form shows collect in
 * m_warnings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Configuration;
using RentaRel.BusinessPlatform.Common.Configuration.CssStyle;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.DataModule.DataAccess.Impl;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Configuration;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Forms.Web;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.BusinessPlatform.Forms.Web.Contracts.Implementation;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.Configuration;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Formula;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.UserMessages.Common;
using RentaRel.Tests.BusinessPlatformMenu;
using RentaRel.Tests.RentaRelFrameworkMvc;
using RentaRel.Tests.RentaRelBusinessPlatformWorkflow;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformFormsWeb
{
  /// <summary>
  /// RentaRel.BusinessPlatform.Forms.Web's form viewer showing a form built from its definition for a record of a data
  /// structure's table in the business database (PostgreSQL), as the business platform web site's documents page runs it
  /// after its licence check.
  /// </summary>
  [Collection("RentaRel.Framework.Mvc web")]
  public class FormTests : IMessageManager
  {
    /// <summary>
    /// Only warnings are recorded, because one test checks the concurrency warning; every other
    /// message kind returns the default result.
    /// </summary>
    private readonly List<string> m_warnings = new List<string>();
    public UserMessageResult ShowError(string a_text) => default(UserMessageResult);
    public UserMessageResult ShowWarning(string a_text) { m_warnings.Add(a_text); return default(UserMessageResult); }
    public UserMessageResult ShowShield(string a_text) => default(UserMessageResult);
    public UserMessageResult ShowInfo(string a_text) => default(UserMessageResult);
    public UserMessageResult ShowQuestion(string a_text) => default(UserMessageResult);

    /// <summary>
    /// Accepts every value and has no masks or patterns, so only the form's own required-field rule
    /// can refuse input.
    /// </summary>
    private sealed class Validator : IDataValidator
    {
      public Dictionary<string, string> Masks { get; } = new Dictionary<string, string>();
      public Dictionary<string, string> Patterns { get; } = new Dictionary<string, string>();
      public void ValidateFieldValue(object a_control, string a_validation, object a_value, bool a_allowShorter) { }
    }

    /// <summary>The form's record in its formulas, as the site's filler puts it.</summary>
    private sealed class Filler : IFormulaConfigurationFiller
    {
      /// <summary>
      /// Only the common values are filled, putting the form under "CurrentRootControl"; the
      /// data-element fillers do nothing.
      /// </summary>
      public void FillFormulaConfigurationWithCommonValues(IMainForm a_form, FormulaConfiguration a_configuration) => a_configuration.SetData("CurrentRootControl", a_form);
      public void FillFormulaConfigurationWithDataElement(IMainForm a_form, FormulaConfiguration a_configuration) { }
      public void FillFormulaConfigurationWithCustomDataElement(RentaRel.archITekt.Core.Data.IDataElement a_dataElement, FormulaConfiguration a_configuration) { }
    }

    /// <summary>The site's forms configuration: each form control class found by its definition's type, as the site's provider maps them.</summary>
    private sealed class Configuration : IFormsWebConfiguration
    {
      /// <summary>
      /// Built once per Configuration instance from the MEF exports of the forms web assembly,
      /// keyed by each control's definition type. ToDictionary throws if two controls claim the
      /// same definition type.
      /// </summary>
      public Dictionary<Type, Type> ControlDefinitionMappings { get; } = new CompositionContainer(new AssemblyCatalog(typeof(WebMainForm).Assembly))
        .GetExportTypes<IBaseControl, IControlDefinitionMetadata>().ToDictionary(t => t.Item2.DefinitionType, t => t.Item1);
      public string DownloadPageUrl => "Download.ashx";
      public string PreviewHandlerUrl => "BinaryDataPreview.ashx";
      /// <summary>
      /// A zero animation duration.
      /// </summary>
      public int AnimationDuration => 0;
    }

    private sealed class NoStyles : CssStyleConfigurationProvider
    {
      /// <summary>
      /// An empty section, so no configured styles apply.
      /// </summary>
      protected override CssStyleConfigurationSection Section { get; } = new CssStyleConfigurationSection();
    }

    private readonly Fakes m_fakes = Fakes.Register();
    /// <summary>
    /// A new Guid for each test instance, and xUnit creates one instance per test. Each test
    /// therefore gets its own table name from DataModuleTables.GetTableName.
    /// </summary>
    internal readonly Guid m_structure = Guid.NewGuid();
    private readonly InMemoryVersionServer m_versions = new InMemoryVersionServer();
    /// <summary>
    /// One session for all the pages of a test, so session state carries from the first request to
    /// its postback. The id is a Guid in "N" form.
    /// </summary>
    private readonly HttpSessionStateContainer m_session = new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
      new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);

    /// <summary>
    /// Runs before each test, redoing every ObjectBuilder registration. The data context manager
    /// and factory are registered under the default context name, and the factory is the Npgsql
    /// one.
    /// </summary>
    public FormTests()
    {
      TestWeb.Security(a_encrypt: false);
      ObjectBuilder.RegisterType<IDataContextManager, SimpleDataContextManager>(DataContext.DefaultName);
      ObjectBuilder.RegisterType<IDataContextFactory, NpgsqlDataContextFactory>(DataContext.DefaultName);
      ObjectBuilder.RegisterType<IDataAccess, TableDataAccess>();
      ObjectBuilder.RegisterInstance<IDataValidator>(new Validator());
      ObjectBuilder.RegisterInstance<IFormulaConfigurationFiller>(new Filler());
      ObjectBuilder.RegisterInstance<ICssStyleConfiguration>(new NoStyles());
      ObjectBuilder.RegisterType<IFormRights, FormRights>();
      ObjectBuilder.RegisterType<IDataModificationHandler, DataModificationHandler>();
      ObjectBuilder.RegisterInstance<IMessageManager>(this);
      ObjectBuilder.RegisterInstance<IVersionServerContent>(m_versions);
      var configuration = new Configuration();
      // The same Configuration instance answers both the forms and the forms web configuration.
      ObjectBuilder.RegisterInstance<IFormsConfiguration>(configuration);
      ObjectBuilder.RegisterInstance<IFormsWebConfiguration>(configuration);
    }

    /// <summary>A form of the person's required name and their age, over the test's data structure, kept in the version server.</summary>
    internal VersionId PersonForm(DynamicValue<VersionId> a_right = null, BeyondFormChangesMode a_changes = BeyondFormChangesMode.DetectDataModification, VersionId a_list = null)
    {
      // Each call saves a new definition under a new VersionId, so two calls give two separate
      // forms over the same structure. Name is required, and age and wage are on rows 2 and 3.
      var form = new FormDefinition { Name = "person", ActionPanelDefinition = new ActionDataPanelDefinition(), DataSource = new ConstantValue<VersionId>(new VersionId(m_structure)), Right = a_right, BeyondFormChanges = a_changes };
      form.Controls.Add(new StringTextBoxDefinition { Name = "name", DataSource = new VtsPathWrapper("NAME"), IsObligatory = new ConstantValue<bool>(true) });
      form.Controls.Add(new IntTextBoxDefinition { Name = "age", Row = 2, DataSource = new VtsPathWrapper("AGE") });
      form.Controls.Add(new DecimalTextBoxDefinition { Name = "wage", Row = 3, DataSource = new VtsPathWrapper("WAGE") });
      // The sub-list is added only when a list id is given, and it takes row 1.
      if (a_list != null)
        form.Controls.Add(new ListWrapperDefinition { Name = "documents", Row = 1, List = new ConstantValue<VersionId>(a_list) });
      var id = new VersionId(Guid.NewGuid());
      m_versions.Save(new VersionInfo { Id = id, Name = "person", Type = "form" }, form);
      return id;
    }

    private object m_viewState;
    private StringWriter m_html;

    /// <summary>
    /// Invokes a non-public Control method by name and rethrows the inner exception with its stack
    /// trace. This lets tests assert on the real type, such as FormControlException or
    /// UnauthorizedAccessException, rather than TargetInvocationException.
    /// </summary>
    internal static object Stage(Control a_page, string a_stage, params object[] a_arguments)
    {
      try { return typeof(Control).GetMethod(a_stage, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(a_page, a_arguments); }
      catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
    }

    /// <summary>
    /// The viewer showing the form for the record on a page of its own request, through init and load: a first request
    /// renders the form and keeps its view state; a postback takes that state back and the value the user typed.
    /// </summary>
    internal FormViewer Shown(VersionId a_form, int a_id, string a_typedName = null, string a_typedAge = null, string a_typedWage = null)
    {
      // Whether a call is a postback depends only on a_typedName being non-null. An empty string
      // still counts as a postback, which the required-field test relies on.
      var page = NewPage();
      var viewer = new FormViewer { ID = "fv" };
      page.Controls.Add(viewer);
      // InitRecursive is passed a null naming container.
      Stage(page, "InitRecursive", new object[] { null });
      if (a_typedName != null)
        Stage(page, "LoadViewStateRecursive", m_viewState);
      viewer.DisplayElement(new FormNavigationData { FormId = a_form, ElementId = a_id });
      // Typed values are set after DisplayElement, because the form controls exist only from then
      // on, and before LoadRecursive.
      if (a_typedName != null)
        NameBox(viewer).InnerCtl.Text = a_typedName;
      if (a_typedAge != null)
        viewer.ActualForm.FormControls.OfType<WebIntTextBox>().Single().InnerCtl.Text = a_typedAge;
      if (a_typedWage != null)
        viewer.ActualForm.FormControls.OfType<WebDecimalTextBox>().Single().InnerCtl.Text = a_typedWage;
      Stage(page, "LoadRecursive");
      // Only a first request pre-renders, keeps its view state and replaces m_html with a fresh
      // rendering of the form.
      if (a_typedName == null)
      {
        m_viewState = PreRendered(page);
        m_html = new StringWriter();
        viewer.ActualForm.RenderControl(new HtmlTextWriter(m_html));
      }
      return viewer;
    }

    /// <summary>Pre-renders the page of a first request, giving the view state it keeps for its postback.</summary>
    internal static object PreRendered(Page a_page)
    {
      // The order matters: pre-render, then OnPreRenderComplete, and only then
      // SaveViewStateRecursive returns the state object to keep.
      Stage(a_page, "PreRenderRecursiveInternal");
      typeof(Page).GetMethod("OnPreRenderComplete", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(a_page, new object[] { EventArgs.Empty });
      return Stage(a_page, "SaveViewStateRecursive");
    }

    /// <summary>The documents page of a new request of the test's session.</summary>
    internal DocumentsPage NewPage()
    {
      // The previous request's context is cleared before the page is created.
      HttpContext.Current = null;
      var page = new DocumentsPage { ClientIDMode = ClientIDMode.Predictable, EnableEventValidation = false };
      // A request for Pages/Documents.aspx under virtual root "/", mapped to the test's base
      // directory, with an empty query string.
      var context = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "Pages/Documents.aspx", "", new StringWriter()));
      SessionStateUtility.AddHttpSessionStateToContext(context, m_session);
      // The page's private context and request fields are set by reflection so that it sees this
      // request.
      typeof(Page).GetField("_context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, context);
      typeof(Page).GetField("_request", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, context.Request);
      HttpContext.Current = context;
      return page;
    }

    /// <summary>Runs the test on a person record (NAME, AGE, PARENT_ID, with the audit fields) of the structure's own table.</summary>
    internal void WithPerson(string a_name, Action<int> a_test)
    {
      var table = DataModuleTables.GetTableName(m_structure);
      // The table has exactly the columns the person form and the concurrency check use.
      WorkflowDatabase.Execute($"CREATE TABLE {table} (ID SERIAL PRIMARY KEY, NAME TEXT, AGE INT, WAGE NUMERIC(8,2), PARENT_ID INT, MODIFIED_ON TIMESTAMP, MODIFIED_BY TEXT)");
      try
      {
        // MODIFIED_ON is set one day back so that a later update stamped with DateTime.Now is
        // newer. WAGE and AGE stay null.
        var id = Convert.ToInt32(WorkflowDatabase.Scalar($"INSERT INTO {table} (NAME, MODIFIED_ON) VALUES (@p0, @p1) RETURNING ID", a_name, DateTime.Now.AddDays(-1)));
        // The test body runs inside a scoped data context, which is disposed when it returns or
        // throws.
        using (SimpleDataContextManager.CreateScoped())
          a_test(id);
      }
      finally
      {
        // Runs even when the test fails, so the table never outlives its test and the thread has
        // no current context left.
        HttpContext.Current = null;
        WorkflowDatabase.Execute($"DROP TABLE {table}");
      }
    }

    /// <summary>
    /// Throws unless the form has exactly one string box.
    /// </summary>
    internal static WebStringTextBox NameBox(FormViewer a_viewer) => a_viewer.ActualForm.FormControls.OfType<WebStringTextBox>().Single();

    [Fact]
    public void FormShowsTheRecord_AChangedFieldIsValidatedAndSaved()
    {
      WithPerson("Jan", id =>
      {
        // The first request must read NAME from the inserted record.
        Assert.Equal("Jan", Shown(PersonForm(), id).ActualForm.DataAccess.Element.Get("NAME"));

        // The wage is typed in the current UI culture so its decimal separator matches the box's
        // parsing. SetActualValues copies the typed texts into the element before validation.
        var form = Shown(PersonForm(), id, "Janina", "42", 1234.5m.ToString(System.Globalization.CultureInfo.CurrentUICulture)).ActualForm;
        form.SetActualValues();
        Assert.Empty(form.Validate(null, RequiedValidationType.Inteligentna, null, false));
        Assert.True(form.Save(null));

        // NUMERIC(8,2) stores 1234.5 as 1234.50, so the saved row reads "Janina 42 1234.50".
        Assert.Equal("Janina 42 1234.50", WorkflowDatabase.Scalar($"SELECT NAME || ' ' || AGE || ' ' || WAGE FROM {DataModuleTables.GetTableName(m_structure)} WHERE ID=@p0", id));
      });
    }

    [Fact]
    public void SubFormOfAnotherDataStructureWithoutItsOwnDataSource_IsRefused()
    {
      // The sub form points at a fresh structure Guid unlike the main form's, and its
      // SubFormDefinition gives no data source of its own.
      var subForm = new FormDefinition { Name = "other", ActionPanelDefinition = new ActionDataPanelDefinition(), DataSource = new ConstantValue<VersionId>(new VersionId(Guid.NewGuid())) };
      var subFormId = new VersionId(Guid.NewGuid());
      m_versions.Save(new VersionInfo { Id = subFormId, Name = "other", Type = "form" }, subForm);
      var form = new FormDefinition { Name = "person", ActionPanelDefinition = new ActionDataPanelDefinition(), DataSource = new ConstantValue<VersionId>(new VersionId(m_structure)) };
      form.Controls.Add(new SubFormDefinition { Name = "other", FormId = new ConstantValue<VersionId>(subFormId) });
      var formId = new VersionId(Guid.NewGuid());
      m_versions.Save(new VersionInfo { Id = formId, Name = "person", Type = "form" }, form);
      WithPerson("Jan", id => Assert.Throws<RentaRel.BusinessPlatform.Forms.Exceptions.FormControlException>(() => Shown(formId, id)));
    }

    [Fact]
    public void AnEmptyPercentField_IsShownEmpty_NotAsZero()
    {
      var form = new FormDefinition { Name = "rate", ActionPanelDefinition = new ActionDataPanelDefinition(), DataSource = new ConstantValue<VersionId>(new VersionId(m_structure)) };
      // WAGE is null in the inserted row, so the percent box must show an empty text rather than
      // 0.
      form.Controls.Add(new PercentTextBoxDefinition { Name = "rate", DataSource = new VtsPathWrapper("WAGE"), ConvertToFraction = true });
      var formId = new VersionId(Guid.NewGuid());
      m_versions.Save(new VersionInfo { Id = formId, Name = "rate", Type = "form" }, form);
      WithPerson("Jan", id =>
        Assert.Equal("", Shown(formId, id).ActualForm.FormControls.OfType<PercentTextBox>().Single().InnerCtl.Text));
    }

    [Fact]
    public void ATilesText_IsShownAsItIs()
    {
      var form = new FormDefinition { Name = "tile", ActionPanelDefinition = new ActionDataPanelDefinition(), DataSource = new ConstantValue<VersionId>(new VersionId(m_structure)) };
      // The ampersand must appear HTML-encoded in m_html, as "&amp;".
      form.Controls.Add(new TileControlDefinition { Name = "tile", MainText = new ConstantValue<string>("Kowalski & Syn") });
      var formId = new VersionId(Guid.NewGuid());
      m_versions.Save(new VersionInfo { Id = formId, Name = "tile", Type = "form" }, form);
      WithPerson("Jan", id =>
      {
        Shown(formId, id);
        Assert.Contains("Kowalski &amp; Syn", m_html.ToString());
      });
    }

    [Fact]
    public void RequiredFieldLeftEmpty_IsRefusedAndNothingIsSaved()
    {
      WithPerson("Jan", id =>
      {
        var formId = PersonForm();
        Shown(formId, id);
        // A postback with an empty name after a first request. Validation must return only the
        // name error, and Save must return false.
        var form = Shown(formId, id, "").ActualForm;
        form.SetActualValues();

        var error = Assert.Single(form.Validate(null, RequiedValidationType.Inteligentna, null, false));
        Assert.Equal("name", error.CallingControl.Name);
        Assert.False(form.Save(null));
        // The database still holds the original name.
        Assert.Equal("Jan", WorkflowDatabase.Scalar($"SELECT NAME FROM {DataModuleTables.GetTableName(m_structure)} WHERE ID=@p0", id));
      });
    }

    [Fact]
    public void RecordChangedByAnotherUserMeanwhile_IsDetected_TheFormShowsTheirData()
    {
      WithPerson("Jan", id =>
      {
        // AlwaysReload, then an update stamped now, which is newer than the inserted record's
        // MODIFIED_ON.
        var formId = PersonForm(a_changes: BeyondFormChangesMode.AlwaysReload);
        Shown(formId, id);
        WorkflowDatabase.Execute($"UPDATE {DataModuleTables.GetTableName(m_structure)} SET NAME='Piotr', MODIFIED_ON=@p0 WHERE ID=@p1", DateTime.Now, id);

        var viewer = Shown(formId, id, "Janina");

        // The postback with a typed name must show exactly one warning and reload the other user's
        // data.
        Assert.Equal(new[] { "Dane zostały zmodyfikowane" }, m_warnings);
        Assert.Equal("Piotr", viewer.ActualForm.DataAccess.Element.Get("NAME"));
      });
    }

    [Fact]
    public void SubListGuardedByARightTheUserLacks_IsHiddenBehindItsNotice()
    {
      // The list is guarded by a right made up for this test, so the user does not hold it.
      var list = new RentaRel.BusinessPlatform.Lists.ControlDefinition.ListDefinition { Id = new VersionId(Guid.NewGuid()), Right = new ConstantValue<VersionId>(new VersionId(Guid.NewGuid())) };
      m_versions.Save(new VersionInfo { Id = list.Id, Name = "documents", Type = "list" }, list);
      WithPerson("Jan", id =>
      {
        Shown(PersonForm(a_list: list.Id), id);

        // The notice is rendered in the list's place.
        Assert.Contains(Localization.AccessDeniedToViewTheList, m_html.ToString());
      });
    }

    [Fact]
    public void FormGuardedByARightTheUserLacks_IsRefused()
    {
      var right = new VersionId(Guid.NewGuid());
      WithPerson("Jan", id =>
      {
        // The refusal comes from Shown itself, with the form's access-denied text as its message.
        var refused = Assert.Throws<UnauthorizedAccessException>(() => Shown(PersonForm(new ConstantValue<VersionId>(right)), id));

        Assert.Equal(Localization.AccessDeniedToViewTheForm, refused.Message);
      });
    }
  }
}

namespace RentaRel.Tests.BusinessPlatformFormsWeb
{
  using System.ComponentModel.Composition.Hosting;
  using System.Linq;
  using RentaRel.BusinessPlatform.DataModule;
  using RentaRel.BusinessPlatform.Forms.Web;
  using RentaRel.BusinessPlatform.Forms.Web.Contracts;
  using RentaRel.BusinessPlatform.Forms.Web.Contracts.Implementation;
  using RentaRel.Framework;
  using RentaRel.Framework.Composition;
  using RentaRel.Framework.Data.Configuration;
  using Xunit;

  /// <summary>
  /// Checks that the forms web assembly exports its application component with the right metadata
  /// and that initialising it registers the form services.
  /// </summary>
  public class FormsWebComponentTests
  {
    [Fact]
    public void TheComponentIsFoundForTheWebElementByItsMetadata_AndRegistersTheFormServices()
    {
      // Single fails unless the assembly exports exactly one application component.
      var export = new CompositionContainer(new AssemblyCatalog(typeof(FormsWebComponent).Assembly)).GetExports<IApplicationComponent, IApplicationComponentMetadata>().Single();
      Assert.Contains("Web", export.Metadata.Targets);
      Assert.Equal(new[] { "Controls", "DataAccess", "Dictionaries" }, export.Metadata.Dependencies);

      // The data module component is initialised before the forms web component.
      new DataModuleComponent().Initialize();
      export.Value.Initialize();

      Assert.IsType<FormRights>(ObjectBuilder.GetInstance<IFormRights>());
      // After initialisation, the temporary file data context must resolve to the CONNECT_STRING
      // connection string name.
      Assert.Equal("CONNECT_STRING", DataContextSettings.GetSettings().GetConnectionStringName("TEMP_FILE_DATA_CONTEXT"));
    }
  }
}
