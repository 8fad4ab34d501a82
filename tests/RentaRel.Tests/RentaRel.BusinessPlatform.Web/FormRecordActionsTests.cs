/*
 * These tests check the form actions that a form viewer's action panel runs on one record of a
 * data structure's table. Each test adds a button carrying the action to the person form and
 * drives the page lifecycle by hand. Clicking needs two Shown calls in order: a first request
 * saves view state into m_viewState, then a postback loads it, types values and raises the
 * button's postback event. Results are read back from the table through Stored, from the messages
 * collected in m_shown through this class as the registered IMessageManager, and from the
 * response's redirect location.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.BusinessPlatform.Forms.Web.Contracts.Implementation;
using RentaRel.BusinessPlatform.Web.Actions;
using RentaRel.BusinessPlatform.Web.ElementViewerConnectors;
using RentaRel.BusinessPlatform.Web.Navigation;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Navigation;
using RentaRel.WorkflowStateMachine;
using RentaRel.Framework;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.UserMessages.Common;
using RentaRel.Tests.BusinessPlatformFormsWeb;
using RentaRel.Tests.RentaRelBusinessPlatformWorkflow;
using RentaRel.VersionServer;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  /// <summary>
  /// A person's form shown through Documents' form viewer (with its FormConnector) on a record of a data structure's
  /// table (PostgreSQL), and the form actions its action panel's buttons run on the record.
  /// </summary>
  [Collection("RentaRel.Framework.Mvc web")]
  public class FormRecordActionsTests : ShownMessages {

    /// <summary>
    /// Supplies new pages, the person form, the data structure (m_structure) and the WithPerson
    /// record setup that every test here relies on.
    /// </summary>
    internal readonly FormTests m_forms;
    /// <summary>
    /// Written only by a Shown call with no typed name and read by the next Shown call that has
    /// one, so a postback always needs a first request before it.
    /// </summary>
    private object m_viewState;

    public FormRecordActionsTests() {
      // Built only for its constructor's registrations: a security configuration whose members all
      // return defaults, and the test languages configuration.
      new ListActionsTests();
      // FormConnector is the only type in the catalog, so configuring Web composes just the form
      // viewer's connector. CleanUp follows Configure, and the workflow test repeats the same
      // three calls with its own catalog.
      ApplicationConfigurator.Initialize(new TypeCatalog(typeof(FormConnector)));
      ApplicationServicesManager.Configure("Web");
      ApplicationConfigurator.CleanUp();
      m_forms = new FormTests();
      // Registering this instance sends every message an action shows into m_shown, which the
      // tests compare.
      ObjectBuilder.RegisterInstance<IMessageManager>(this);
      ObjectBuilder.RegisterType<IFormMessagePresenter, SimpleFormMessagePresenter>();
      ObjectBuilder.RegisterType<IActionManagerHelper, ActionManagerHelper>();
    }

    /// <summary>The person's form on the record, with no mode (as a Documents address without Mode gives).</summary>
    private static FormNavigationData Person(VersionId a_form, int a_id) => new FormNavigationData { FormId = a_form, ElementId = a_id };

    /// <summary>
    /// Documents' form viewer showing the form of its navigation data: a first request keeps its view state, a postback
    /// takes it back, the name (and wage) typed.
    /// </summary>
    private NavigableFormViewer Shown(FormNavigationData a_data, string a_typedName = null, string a_typedWage = null) {
      // Each call builds a fresh page and viewer, so nothing carries over between calls except
      // m_viewState.
      var page = m_forms.NewPage();
      var viewer = new NavigableFormViewer { ID = "nfv", DisplayInfo = a_data };
      page.Controls.Add(viewer);
      // InitRecursive takes one argument, passed as null.
      FormTests.Stage(page, "InitRecursive", new object[] { null });
      // A typed name marks the call as a postback, so the saved view state is loaded between Init
      // and Load, as a real postback would be.
      if (a_typedName != null)
        FormTests.Stage(page, "LoadViewStateRecursive", m_viewState);
      FormTests.Stage(page, "LoadRecursive");
      // The typed values are set after LoadRecursive, so they replace whatever the load put into
      // the boxes.
      if (a_typedName != null)
        FormTests.NameBox(viewer.View).InnerCtl.Text = a_typedName;
      if (a_typedWage != null)
        viewer.View.ActualForm.FormControls.OfType<BusinessPlatform.Forms.Web.FormControls.WebDecimalTextBox>().Single().InnerCtl.Text = a_typedWage;
      // Only the first, non-postback request saves its pre-rendered view state.
      if (a_typedName == null)
        m_viewState = FormTests.PreRendered(page);
      return viewer;
    }

    /// <summary>The person's form with an action panel button running the action.</summary>
    private VersionId FormWith(ButtonActionData a_action) {
      var form = m_forms.PersonForm();
      // The button is added to the stored definition of this form id, so every later load of that
      // form shows it.
      ObjectBuilder.GetInstance<IVersionServerContent>().GetValidContent<FormDefinition>(form).ActionPanelDefinition.Buttons.Add(
        new ActionDataButtonDefinition { Id = Guid.NewGuid(), Name = new ConstantValue<string>("Run"), OnClick = new ActionDynamicHandler { ActionData = a_action } });
      return form;
    }

    /// <summary>On a postback of the person's form (on the record) with the name (and wage) typed, clicks its action panel's button running the action; gives the viewer.</summary>
    internal NavigableFormViewer Click(ButtonActionData a_action, int a_id, string a_typedName, FormNavigationData a_data = null, string a_typedWage = null) {
      // When no data is given, the person form is opened on record a_id. FormId is always replaced
      // with the new form that carries the button, even in data the caller passed in.
      var data = a_data ?? Person(null, a_id);
      data.FormId = FormWith(a_action);
      // The first request only saves view state. The second call posts back with the typed values.
      Shown(data);
      var viewer = Shown(data, a_typedName, a_typedWage);
      Click(viewer);
      return viewer;
    }

    /// <summary>
    /// Throws unless the viewer holds exactly one action button. The postback argument is null.
    /// </summary>
    private static void Click(Control a_viewer) => ((IPostBackEventHandler)Find<ActionDataButton>(a_viewer).Single()).RaisePostBackEvent(null);

    /// <summary>
    /// Searches depth first and yields each match before its descendants. The starting control
    /// itself is never tested.
    /// </summary>
    private static IEnumerable<T> Find<T>(Control a_control) =>
      a_control.Controls.Cast<Control>().SelectMany(c => (c is T found ? new[] { found } : new T[0]).Concat(Find<T>(c)));

    /// <summary>
    /// Reads the stored NAME of the record, with its id passed as a parameter.
    /// </summary>
    private string Stored(int a_id) => (string)WorkflowDatabase.Scalar($"SELECT NAME FROM {DataModuleTables.GetTableName(m_forms.m_structure)} WHERE ID=@p0", a_id);

    /// <summary>
    /// Set by navigation actions on the current request's response.
    /// </summary>
    private static string Redirected => HttpContext.Current.Response.RedirectLocation;

    [Fact]
    public void DocumentsFormViewerShowsTheFormOfItsNavigationData() {
      m_forms.WithPerson("Jan", id => {
        // A first request only, with no postback and no typed values.
        var viewer = Shown(Person(m_forms.PersonForm(), id));

        // The viewer resolved its context provider through the composed FormConnector, and the
        // record's NAME is bound into the form's data and its rendered input.
        Assert.IsType<FormConnector>(viewer.View.ContextProvider);
        Assert.Equal("Jan", viewer.View.ActualForm.DataAccess.Element.Get("NAME"));
        var html = new StringWriter();
        viewer.View.ActualForm.RenderControl(new HtmlTextWriter(html));
        Assert.Contains("value=\"Jan\"", html.ToString());
      });
    }

    [Fact]
    public void SaveStoresTheTypedValueAndTellsSo() {
      m_forms.WithPerson("Jan", id => {
        // Save with a success message replaces the stored name with the typed one, and the message
        // is shown exactly once.
        Click(new SaveActionData { Save = true, SaveSucceededMessage = new ConstantValue<string>("saved") }, id, "Janina");

        Assert.Equal("Janina", Stored(id));
        Assert.Equal(new[] { "saved" }, m_shown);
      });
    }

    [Fact]
    public void AddedRecordsFormSavesTheNewRecordLinkedToItsParent() {
      m_forms.WithPerson("Jan", id => {
        // Element id 0 opens the form on a record that does not exist yet. The precedent fields
        // tell the save to put the shown record's id into the new row's PARENT_ID column.
        var added = Person(null, 0);
        added.PrecedentElementId = id;
        added.PrecedentElementStructureVersion = new VersionId(m_forms.m_structure);
        added.PrecedentElementRelationPath = "PARENT_ID";
        Click(new SaveActionData { Save = true }, 0, "Ewa", added);

        // The row is found by its typed name, and its PARENT_ID must equal the parent's id.
        Assert.Equal(id, WorkflowDatabase.Scalar($"SELECT PARENT_ID FROM {DataModuleTables.GetTableName(m_forms.m_structure)} WHERE NAME='Ewa'"));
      });
    }

    [Fact]
    public void ValidateChecksTheTypedValuesAndSavesNothing() {
      m_forms.WithPerson("Jan", id => {
        // Although Save is true, validation leaves the stored name unchanged and shows no message.
        Click(new ValidateFormActionData { Save = true }, id, "Janina");

        Assert.Equal("Jan", Stored(id));
        Assert.Empty(m_shown);
      });
    }

    [Fact]
    public void NavigateOpensAFormOnTheFormsRecord() {
      var other = new VersionId(Guid.NewGuid());
      m_forms.WithPerson("Jan", id => {
        // The target form gets only the shown record's id: the redirect carries FormId and ElId
        // and nothing for mode or popup.
        Click(new NavigateToFormActionData { Form = new ConstantValue<VersionId>(other), Mode = new ConstantValue<DisplayMode>(DisplayMode.Edit), Parameters = new Parameters(), FormOpenType = FormOpenType.Popup }, id, "Jan");

        Assert.Equal($"/form?FormId={other}&ElId={id}", Redirected);
      });
    }

    [Fact]
    public void RunWorkflowSendsTheUserActionOfTheWorkflowStepItsFormIsShownIn() {
      // Status OK is what GetActionTicket reports back. The proxy is registered before
      // WorkflowConnector is composed in place of FormConnector.
      var workflows = new ListRecordActionsTests.Workflows(typeof(IWorkflowUserAction)) { Status = ExecutionStatus.OK };
      ObjectBuilder.RegisterInstance((IWorkflowUserAction)workflows.GetTransparentProxy());
      ApplicationConfigurator.Initialize(new TypeCatalog(typeof(WorkflowConnector)));
      ApplicationServicesManager.Configure("Web");
      ApplicationConfigurator.CleanUp();
      var instance = Guid.NewGuid();
      m_forms.WithPerson("Jan", id => {
        var form = FormWith(new RunWorkflowActionData { ActionCode = new ConstantValue<string>("Accept"), ActionText = new ConstantValue<string>("sent") });
        var page = m_forms.NewPage();
        // The current operation and worker stamp are the same values as the ticket the Workflows
        // proxy returns. The form on the record is the one that carries the button.
        var viewer = new NavigableWorkflowViewer { ID = "wv", DisplayInfo = new WorkflowNavigationData { InstanceId = instance,
          WorkflowState = new SlimStateRepresentation { CurrentOperation = "Accept", CurrentWorkerStamp = "w1" },
          CurrentFormInformation = new FormNavigationData { FormId = form, ElementId = id } } };
        page.Controls.Add(viewer);
        // A single request with no postback stage: Init and Load, then the click.
        FormTests.Stage(page, "InitRecursive", new object[] { null });
        FormTests.Stage(page, "LoadRecursive");

        Click(viewer);

        // The proxy records the instance id, the action code and the call's fifth argument,
        // separated by spaces.
        Assert.Equal(new[] { instance + " Accept u1" }, workflows.Sent);
        Assert.Equal(new[] { "sent" }, m_shown);
      });
    }

    [Fact]
    public void CompositeSavesThenNavigates() {
      var other = new VersionId(Guid.NewGuid());
      m_forms.WithPerson("Jan", id => {
        var navigate = new NavigateToFormActionData { Id = Guid.NewGuid(), Form = new ConstantValue<VersionId>(other), Mode = new ConstantValue<DisplayMode>(DisplayMode.Edit), Parameters = new Parameters(), FormOpenType = FormOpenType.Popup };
        // The save comes first in ActionList. Both the stored name and the redirect to the other
        // form are asserted after one click.
        Click(new CompositeActionData { ActionList = { new SaveActionData { Id = Guid.NewGuid(), Save = true }, navigate } }, id, "Janina");

        Assert.Equal("Janina", Stored(id));
        Assert.Equal($"/form?FormId={other}&ElId={id}", Redirected);
      });
    }
  }
}
