/*
 * Shows the details of the selected right: its name, and for rights that are not groups, the roles
 * mapped to it and the full paths of its referents. Editing happens in a modal panel that holds a
 * selector of all role names. When the selection changes, the handler rewrites
 * SelectedRight.Right.Roles, flags the flavour as changed and raises MappingChanged for the
 * parent. SelectedRight is kept in control state, and OnPreRender rebinds every label from it.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.Framework.Authorization.Interfaces;
using RentaRel.Framework.Authorization.Providers.Base;

namespace RentaRel.BusinessPlatform.Web.Controls.Rights
{
  [ToolboxData("<{0}:RightDetailsControl runat=\"server\"></{0}:RightDetailsControl>")]
  public class RightDetailsControl : VbpBaseWebControl
  {
    private HtmlTableCell m_detailsCell;
    private HtmlInputButton m_editRolesButton;
    private Label m_nameLabel;
    private Label m_referencesLabel;
    private Label m_rolesLabel;
    private ModalPanelControl m_rolesModalPanel;
    private SelectorControl m_rolesSelector;

    /// <summary>
    /// Children are built once here with view state off. Their content comes from BindData in
    /// OnPreRender on each request, and the role selector's choices come from GetRoles at
    /// construction time.
    /// </summary>
    public RightDetailsControl()
    {
      m_nameLabel = new Label();
      m_nameLabel.ID = "ln";
      m_nameLabel.EnableViewState = false;

      m_detailsCell = new HtmlTableCell();
      m_detailsCell.ID = "tdd";
      m_detailsCell.EnableViewState = false;

      m_rolesLabel = new Label();
      m_rolesLabel.ID = "lr";
      m_rolesLabel.EnableViewState = false;
      m_rolesLabel.CssClass = "CSS_Label";
      m_rolesLabel.BorderWidth = Unit.Pixel(0);

      m_referencesLabel = new Label();
      m_referencesLabel.ID = "lrf";
      m_referencesLabel.EnableViewState = false;
      m_referencesLabel.CssClass = "CSS_Label";
      m_referencesLabel.BorderWidth = Unit.Pixel(0);

      m_rolesModalPanel = new ModalPanelControl();
      m_rolesModalPanel.ID = "mpr";
      m_rolesModalPanel.BoxHeight = 400;
      m_rolesModalPanel.BoxWidth = 600;
      m_rolesModalPanel.MinHeight = 400;
      m_rolesModalPanel.MinWidth = 600;
      m_rolesModalPanel.Draggable = true;
      m_rolesModalPanel.Resizable = false;
      m_rolesModalPanel.EnableViewState = false;
      m_rolesModalPanel.Style[HtmlTextWriterStyle.Overflow] = "hidden";
      // Names the client function registered in OnPreRender, which asks for confirmation before
      // the panel closes with unsaved changes in the selector.
      m_rolesModalPanel.ClientBeforeCloseEvent = "rolesBeforeClose";

      m_rolesSelector = new SelectorControl(GetRoles());
      m_rolesSelector.ID = "sr";
      m_rolesSelector.EnableViewState = false;

      m_editRolesButton = new HtmlInputButton();
      m_editRolesButton.ID = "br";
      m_editRolesButton.Attributes["class"] = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.Button);
      m_editRolesButton.EnableViewState = false;
    }

    /// <summary>
    /// Set by the parent during postback events, carried across requests in control state and
    /// rendered in OnPreRender. Null clears the name and hides the details.
    /// </summary>
    public RightFlavour SelectedRight { get; set; }

    public event EventHandler MappingChanged;

    /// <summary>
    /// Brings the right's role list in line with the selector's selection, removing roles no longer
    /// selected and adding newly selected ones. The flavour is flagged and MappingChanged raised
    /// only when at least one role was added or removed, so reselecting the same set does nothing.
    /// </summary>
    private void m_rolesSelector_SelectionChanged(object sender, EventArgs e)
    {
      bool mappingChanged = false;
      var mappings = SelectedRight.Right.Roles;

      var mappingsToRemove = mappings.Where(m => !m_rolesSelector.SelectedItems.Contains(m));
      if (mappingsToRemove.Any())
      {
        // The query is lazy over the same roles collection, so it is copied to a list first;
        // removing while the live query is still enumerating would change the collection under it.
        mappingsToRemove.ToList().ForEach(m => SelectedRight.Right.Roles.Remove(m));
        mappingChanged = true;
      }

      var mappingsToAdd = m_rolesSelector.SelectedItems.Where(r => !mappings.Contains(r));
      if (mappingsToAdd.Any())
      {
        SelectedRight.Right.Roles.AddRange(mappingsToAdd);
        mappingChanged = true;
      }

      if (mappingChanged)
      {
        SelectedRight.IsChanged = true;
        OnMappingChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// Builds a details fieldset with a name row and a details cell holding the roles group
    /// (scrollable label plus Edit button) and the references group; the modal panel with the
    /// selector is added after it. Only m_detailsCell is toggled by ShowDetails and HideDetails, so
    /// the name row stays visible for group rights.
    /// </summary>
    protected override void CreateChildControls()
    {
      base.CreateChildControls();

      var detailsGroupBox = new HtmlGenericControl("fieldset");
      detailsGroupBox.Style[HtmlTextWriterStyle.Height] = "500px";
      var detailsTable = new HtmlTable();
      detailsTable.Attributes["width"] = "100%";
      detailsTable.Attributes["border"] = "0";
      detailsTable.Attributes["cellspacing"] = "0";
      detailsTable.Attributes["cellpadding"] = "0";
      var row = new HtmlTableRow();
      var cell = new HtmlTableCell();
      cell.Attributes["class"] = "CSS_Label";
      cell.Style[HtmlTextWriterStyle.BorderWidth] = "0px";
      cell.Controls.Add(m_nameLabel);
      row.Cells.Add(cell);
      detailsTable.Rows.Add(row);
      row = new HtmlTableRow();
      var rolesGroupBox = new HtmlGenericControl("fieldset");
      rolesGroupBox.Style[HtmlTextWriterStyle.Height] = "144px";
      var panel = new Panel();
      panel.Style[HtmlTextWriterStyle.Height] = "98px";
      panel.Style[HtmlTextWriterStyle.OverflowY] = "auto";
      panel.Controls.Add(m_rolesLabel);
      rolesGroupBox.Controls.Add(panel);
      panel = new Panel();
      panel.Style[HtmlTextWriterStyle.TextAlign] = "right";
      panel.Controls.Add(m_editRolesButton);
      rolesGroupBox.Controls.Add(panel);
      m_detailsCell.Controls.Add(rolesGroupBox);
      var referencesGroupBox = new HtmlGenericControl("fieldset");
      referencesGroupBox.Style[HtmlTextWriterStyle.OverflowY] = "auto";
      referencesGroupBox.Style[HtmlTextWriterStyle.Height] = "289px";
      referencesGroupBox.Controls.Add(m_referencesLabel);
      m_detailsCell.Controls.Add(referencesGroupBox);
      row.Cells.Add(m_detailsCell);
      detailsTable.Rows.Add(row);
      detailsGroupBox.Controls.Add(detailsTable);
      Controls.Add(detailsGroupBox);

      m_rolesModalPanel.Controls.Add(m_rolesSelector);
      Controls.Add(m_rolesModalPanel);

      // The Edit button opens the panel on the client and the selector's cancel hides it, both
      // without a postback.
      m_editRolesButton.Attributes["onclick"] = m_rolesModalPanel.ClientShowFunction;
      m_rolesSelector.OnCancelClick = m_rolesModalPanel.ClientHideFunction;

      // Each delegate replaces the child rendering of its fieldset, so a legend with the localized
      // caption is written before the children.
      detailsGroupBox.SetRenderMethodDelegate(
        delegate(HtmlTextWriter w, Control c)
        { RenderGroupBox(w, detailsGroupBox, Localization.Details); }
        );

      rolesGroupBox.SetRenderMethodDelegate(
        delegate(HtmlTextWriter w, Control c)
        { RenderGroupBox(w, rolesGroupBox, Localization.UserRoles); }
        );

      referencesGroupBox.SetRenderMethodDelegate(
        delegate(HtmlTextWriter w, Control c)
        { RenderGroupBox(w, referencesGroupBox, Localization.Usages); }
        );
    }

    /// <summary>
    /// Expects the Pair written by SaveControlState: base state first, then a ControlState holding
    /// the selected right. Any other shape is ignored and SelectedRight keeps its current value.
    /// </summary>
    protected override void LoadControlState(object savedState)
    {
      var controlStateInfo = savedState as Pair;
      if (controlStateInfo != null)
      {
        base.LoadControlState(controlStateInfo.First);
        var controlState = controlStateInfo.Second as ControlState;
        if (controlState != null)
        {
          SelectedRight = controlState.SelectedRight;
        }
      }
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      // Without this registration ASP.NET would not call SaveControlState and LoadControlState,
      // and SelectedRight would not survive a postback.
      Page.RegisterRequiresControlState(this);

      m_rolesSelector.SelectionChanged += m_rolesSelector_SelectionChanged;
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);

      m_rolesModalPanel.Title = Localization.Permissions;
      m_editRolesButton.Value = Localization.Edit;

      // The script blocks are keyed by control type, so each is emitted once per page. beforeClose
      // returns true when changesExists reports nothing. Otherwise it shows a confirm dialog and
      // returns false to keep the panel open: Ok hides the dialog, reverts the selector and hides
      // the panel, while Cancel only hides the dialog.
      if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType(), "beforeClose"))
      {
        var beforeClose = new StringBuilder()
          .Append("function beforeClose(s, m) {")
          .Append(" if (changesExists(s)) {")
          .Append(" var buttons = {")
          .AppendFormat(" '{0}': function() {{", Localization.Ok)
          .Append(" QUAVAZO.Utility.GetTopWindow().Web.Dialog.Hide();")
          .Append(" revertChanges(s);")
          .Append(" document.getElementById(m).hide();")
          .Append(" },")
          .AppendFormat(" '{0}': function() {{", Localization.Cancel)
          .Append(" QUAVAZO.Utility.GetTopWindow().Web.Dialog.Hide();")
          .Append(" }")
          .Append(" };")
          .AppendFormat(" QUAVAZO.Utility.GetTopWindow().Web.Dialog.Confirm('{0}', '{1}', buttons);", Localization.UnsavedChangesWillBeLostAreYouSureYouWantToContinue, Localization.Warning)
          .Append(" return false")
          .Append(" }")
          .Append(" return true")
          .Append(" }");
        Page.ClientScript.RegisterClientScriptBlock(GetType(), "beforeClose", beforeClose.ToString(), true);
      }

      // Binds the generic beforeClose to this selector's and panel's client IDs, under the name
      // set as ClientBeforeCloseEvent.
      if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType(), "rolesBeforeClose"))
      {
        var rolesCBeforeClose = string.Format("function rolesBeforeClose() {{ return beforeClose('{0}', '{1}'); }}", m_rolesSelector.ClientID, m_rolesModalPanel.ClientID);
        Page.ClientScript.RegisterClientScriptBlock(GetType(), "rolesBeforeClose", rolesCBeforeClose, true);
      }

      // Bound last so that changes event handlers made to SelectedRight earlier in the request are
      // the ones shown.
      BindData(SelectedRight);
    }

    protected override object SaveControlState()
    {
      return new Pair(
        base.SaveControlState(),
        new ControlState { SelectedRight = SelectedRight }
        );
    }

    protected virtual void OnMappingChanged(EventArgs e)
    {
      var mappingChanged = MappingChanged;
      if (mappingChanged != null) mappingChanged(this, e);
    }

    /// <summary>
    /// Resolves the role manager through ObjectBuilder and returns the name of every role; these
    /// become the selector's choices.
    /// </summary>
    private string[] GetRoles()
    {
      var roleManager = ObjectBuilder.GetInstance<IRoleManager<BaseIdentityUser, BaseIdentityRole>>();
      return roleManager.Roles.Select(x => x.Name).ToArray();
    }

    /// <summary>
    /// Builds the name as Info.Name followed by the description in parentheses when one is set; for
    /// example, "Export" with "Allows export" gives "Export (Allows export)". Group rights show
    /// only the name, while other rights also get roles and references.
    /// </summary>
    private void BindData(RightFlavour a_rightFlavour)
    {
      if (a_rightFlavour == null)
      {
        m_nameLabel.Text = string.Empty;
        HideDetails();
        return;
      }

      var name = new StringBuilder();
      name.Append(a_rightFlavour.Right.Info.Name);
      if (!string.IsNullOrEmpty(a_rightFlavour.Right.Description))
      {
        name.AppendFormat(" ({0})", a_rightFlavour.Right.Description);
      }

      m_nameLabel.Text = name.ToString();

      if (a_rightFlavour.Right.IsGroup)
      {
        HideDetails();
        return;
      }

      ShowDetails(a_rightFlavour.Right);
    }

    private void HideDetails()
    {
      m_detailsCell.Visible = false;
    }

    /// <summary>
    /// Writes the legend, then renders each child of the fieldset in order; it is called through
    /// the render delegates set in CreateChildControls.
    /// </summary>
    private static void RenderGroupBox(HtmlTextWriter a_writer, HtmlGenericControl a_groupBoxControl, string a_legend)
    {
      a_writer.Write(string.Format("<legend class=\"CSS_Label\" style=\"border: 0px\">{0}</legend>", a_legend));
      foreach (var c in a_groupBoxControl.Controls)
      {
        ((Control)c).RenderControl(a_writer);
      }
    }

    private void ShowDetails(RightDefinition a_rightDefinition)
    {
      m_detailsCell.Visible = true;

      ShowRoles(a_rightDefinition);
      ShowReferences(a_rightDefinition);
    }

    /// <summary>
    /// Sorts the full paths returned by GetReferents and joins them with a comma and a line break;
    /// for example, B/x and A/y render as "A/y, &lt;br&gt;B/x". A right with no referents leaves
    /// the label empty.
    /// </summary>
    private void ShowReferences(RightDefinition a_rightDefinition)
    {
      var rights = ObjectBuilder.GetInstance<IRights>();
      var references = string.Join(", <br>", rights.GetReferents(a_rightDefinition.Info).Select(v => v.FullPath).OrderBy(r => r).ToArray());
      m_referencesLabel.Text = references;
    }

    /// <summary>
    /// The sorted role names are both shown as text and preselected in the selector, so opening the
    /// panel starts from the current mapping.
    /// </summary>
    private void ShowRoles(RightDefinition a_rightDefinition)
    {
      var roles = a_rightDefinition.Roles.OrderBy(r => r).ToArray();
      m_rolesLabel.Text = string.Join(", ", roles);
      m_rolesSelector.SelectedItems = roles;
    }

    /// <summary>
    /// Serializable so it can be stored in control state.
    /// </summary>
    [Serializable]
    private class ControlState
    {
      public RightFlavour SelectedRight { get; set; }
    }
  }
}
