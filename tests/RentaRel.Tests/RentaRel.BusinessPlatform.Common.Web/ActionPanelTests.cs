/*
 * Tests the web action panel and its helpers without a running page. InitedActionPanel runs OnInit
 * in its constructor, so its buttons exist as soon as it is built. SaveActionManager is registered
 * in ObjectBuilder and records the action it prepared, and SaveAction records the context it ran
 * in, so the click test can follow a postback from the button to the executed action. The
 * remaining tests check the popup refresh scripts, the modal panel's rendered close handlers and
 * the order in which the execution context looks up services.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.ExecutionContext;
using RentaRel.Framework;
using RentaRel.Framework.Formula;
using Xunit;

namespace RentaRel.Tests.RentaRelBusinessPlatformCommonWeb
{
  /// <summary>
  /// Implements the accessibility interface so the panel can read ReadOnlyEnabled when it sets a
  /// button's state in read-only mode, as the read-only test shows.
  /// </summary>
  public class SaveActionData : ButtonActionData, IAccessibilityConfigurableActionData
  {
    public bool ReadOnlyEnabled { get; set; }
  }

  /// <summary>The panel as a page initialises it (OnInit builds its buttons).</summary>
  public class InitedActionPanel : ActionDataPanel
  {
    /// <summary>
    /// The empty string array, the new formula configuration and false fill the base constructor's
    /// remaining arguments. OnInit is called here so that Buttons is already filled when a test
    /// reads it.
    /// </summary>
    public InitedActionPanel(ActionDataPanelDefinition a_definition, DisplayMode a_mode)
      : base(a_definition, a_mode, new string[0], new FormulaConfiguration(), false) { OnInit(EventArgs.Empty); }
  }

  /// <summary>An action as the site's actions are built: on BaseAction, running with the context it was prepared in.</summary>
  public class SaveAction : BaseAction<SaveActionData>
  {
    public DynamicContext Context { get; set; }
    public DynamicContext RanIn { get; private set; }
    /// <summary>
    /// RanIn is set only when BaseAction runs the action, so a non-null RanIn shows the action ran,
    /// and its value shows which context it ran with.
    /// </summary>
    protected override void ExecuteAction() => RanIn = Context;
  }

  /// <summary>The site's action manager, as far as preparing an action for its data.</summary>
  public class SaveActionManager : IActionManagerHelper
  {
    public SaveAction Prepared { get; private set; }
    /// <summary>
    /// The cast means any ActionData other than SaveActionData fails here. The prepared action is
    /// kept in Prepared so the test can inspect its data and context.
    /// </summary>
    public object PrepareAction(ActionData a_data, DynamicContext a_context) => Prepared = new SaveAction { Data = (SaveActionData)a_data, Context = a_context };
    public bool IsActionSelectionIndependent(ActionData a_data) => true;
    public bool IsActionMultiple(ActionData a_data) => false;
    public bool IsActionSingle(ActionData a_data) => false;
    public List<IVisitor> GetVisitors(ActionData a_data) => new List<IVisitor>();
  }

  public class ActionPanelTests
  {
    /// <summary>
    /// Each button gets a fresh Guid, so the ids of several buttons differ. a_readOnlyVisible feeds
    /// ReadOnlyVisibility and defaults to visible.
    /// </summary>
    private static ActionDataButtonDefinition Button(ButtonActionData a_action, bool a_readOnlyVisible = true) =>
      new ActionDataButtonDefinition { Id = Guid.NewGuid(), ReadOnlyVisibility = a_readOnlyVisible, OnClick = new ActionDynamicHandler { ActionData = a_action, ReloadKind = ReloadKinds.Page } };

    [Fact]
    public void ClickedButtonRunsItsActionInItsExecutionContext()
    {
      var action = new SaveActionData();
      var definition = new ActionDataPanelDefinition { PanelPosition = Positions.Top };
      definition.Buttons.Add(Button(action));
      var panel = new InitedActionPanel(definition, DisplayMode.Normal);
      ActionDataEventArgs clicked = null;
      panel.ActionClicked += (s, e) => clicked = e;

      // Fails unless the panel built exactly one button from the single definition.
      var button = Assert.Single(panel.Buttons);
      button.CausesValidation = false;
      ((IPostBackEventHandler)button).RaisePostBackEvent(string.Empty);

      // The event arguments must carry the very instances from the definition and the clicked
      // button, not copies.
      Assert.Same(action, clicked.Data);
      Assert.Same(definition.Buttons[0].OnClick, clicked.Handler);
      Assert.Same(button, clicked.Button);
      // Positions.Top is expected to give the panel the class "ActionPanel above".
      Assert.Equal("ActionPanel above", panel.CssClass);
      // The button's context must be a ButtonExecutionContext, and its description is built from
      // the button definition's Guid.
      var context = Assert.IsType<ButtonExecutionContext>(button.DynamicContext);
      Assert.Equal($"Akcja: {definition.Buttons[0].Id} -> Panel Akcji", context.GetContextDescription());

      // The manager is registered before Invoke. Prepared then shows the handler passed on the
      // same data, and RanIn shows the action ran in the button's own context.
      var manager = new SaveActionManager();
      ObjectBuilder.RegisterInstance<IActionManagerHelper>(manager);
      clicked.Handler.Invoke(context);
      Assert.Same(action, manager.Prepared.Data);
      Assert.Same(context, manager.Prepared.RanIn);
    }

    [Fact]
    public void ReadOnlyModeShowsOnlyActionsEnabledForReadOnly()
    {
      // Three cases: enabled for read-only; not enabled for read-only; enabled for read-only but
      // hidden through ReadOnlyVisibility false.
      var definition = new ActionDataPanelDefinition();
      definition.Buttons.Add(Button(new SaveActionData { ReadOnlyEnabled = true }));
      definition.Buttons.Add(Button(new SaveActionData { ReadOnlyEnabled = false }));
      definition.Buttons.Add(Button(new SaveActionData { ReadOnlyEnabled = true }, a_readOnlyVisible: false));
      var panel = new InitedActionPanel(definition, DisplayMode.ReadOnly);

      // Visible and Enabled are checked only after SetAccessibility has run for each button.
      foreach (var b in panel.Buttons)
        b.SetAccessibility();

      // Only the first button stays visible. The second is hidden because its action is not
      // enabled for read-only, and the third because of its own visibility flag.
      Assert.Equal(new[] { true, false, false }, panel.Buttons.ConvertAll(b => b.Visible));
      Assert.True(panel.Buttons[0].Enabled);
      Assert.False(panel.Buttons[1].Enabled);
    }

    [Fact]
    public void AnObjectReloadAfterAPopupPostsBackToTheButtonThatOpenedIt()
    {
      // ReloadKindMappings turns ReloadKinds.Object into the objects to refresh. The script posts
      // back to the given unique id with argument 'RO' and kind 'AP'.
      var script = RentaRel.BusinessPlatform.Common.Web.PopupHelper.GetRefreshFunction(RentaRel.BusinessPlatform.Common.Web.PopupHelper.ReloadKindMappings(ReloadKinds.Object), "ctl00$save");

      Assert.EndsWith("w.__doPostBack('ctl00$save', 'RO', { k: 'AP' });", script);
    }

    [Fact]
    public void AFormRefreshAfterARelationChangePostsBackTheForm()
    {
      // ObjectsToRefresh.Form gives kind 'F' for the same postback call.
      var script = RentaRel.BusinessPlatform.Common.Web.PopupHelper.GetRefreshFunction(RentaRel.BusinessPlatform.Common.Navigation.Interfaces.ObjectsToRefresh.Form, "ctl00$change");

      Assert.EndsWith("w.__doPostBack('ctl00$change', 'RO', { k: 'F' });", script);
    }

    [Fact]
    public void ModalPanelGivesTheWindowItsCloseHandlersAsFunctions()
    {
      // The before-close name is wrapped in a function, so a false return cancels closing. The
      // close name is passed as a bare function reference.
      var panel = new ModalPanelControl { ID = "mpr", ClientBeforeCloseEvent = "rolesBeforeClose", ClientCloseEvent = "rolesClosed" };
      var html = new StringWriter();
      panel.RenderControl(new HtmlTextWriter(html));

      Assert.Contains("\"close\":function(e){ if (rolesBeforeClose(e) === false) e.preventDefault(); }", html.ToString());
      Assert.Contains("\"deactivate\":rolesClosed", html.ToString());
    }

    [Fact]
    public void ContextOffersThePageBeforeTheServiceProvider()
    {
      var page = new Page();
      // The page is answered for typeof(Page), and other types go to the provider. FixedProvider
      // answers only string.
      var context = new WebExecutionContext(new FixedProvider()) { CurrentPage = page };

      Assert.Same(page, context.GetService(typeof(Page)));
      Assert.Equal("provided", context.GetService(typeof(string)));
    }

    private class FixedProvider : IServiceProvider
    {
      public object GetService(Type a_type) => a_type == typeof(string) ? "provided" : null;
    }
  }
}
