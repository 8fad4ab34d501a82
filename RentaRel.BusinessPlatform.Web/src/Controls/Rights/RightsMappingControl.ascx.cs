/*
 * Composes the rights page: the mapping tree on the left, the details control on the right and a
 * Save button below. Selecting in the tree feeds the details control. An edit in either child
 * raises MappingChanged, which marks unsaved changes, and edits made in the details are pushed
 * back into the tree's current node. The unsaved-changes flag is kept in control state and decides
 * whether Save is enabled; Save persists the changed rights through the tree and clears the flag.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.Framework;
using RentaRel.Framework.Authorization.Interfaces;
using RentaRel.Framework.Authorization.Providers.Base;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Controls.Rights
{
  [ToolboxData("<{0}:RightsMappingControl runat=\"server\"></{0}:RightsMappingControl>")]
  public class RightsMappingControl : VbpBaseWebControl
  {
    private readonly RightDetailsControl m_rightDetailsControl;
    private readonly RightsMappingTreeControl m_rightsTreeControl;
    private readonly Button m_saveButton;
    private bool m_changesExists;

    public RightsMappingControl()
    {
      m_rightsTreeControl = new RightsMappingTreeControl()
      {
        ID = "rmtc",
        EnableViewState = false
      };
      m_rightDetailsControl = new RightDetailsControl()
      {
        ID = "rdc",
        EnableViewState = false
      };

      m_saveButton = new Button()
      {
        ID = "bs",
        CssClass = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.Button) + " k-button-solid-primary",
        Enabled = false,
        EnableViewState = false,
      };
    }

    /// <summary>
    /// Treats the postback argument as the role to map; see SetMappings.
    /// </summary>
    protected void m_rolesComboBox_OnChangePostBack(string control, string argument)
    {
      SetMappings(argument);
    }

    #region Events Bindings 

    /// <summary>
    /// NodeTags is keyed by the node's ValuePath, and a tag that is not a RightFlavour yields null,
    /// which clears the details.
    /// </summary>
    private void m_rightsTreeControl_AfterSelect(object sender, TreeNodeEventArgs e)
    {
      var right = m_rightsTreeControl.NodeTags[e.Node.ValuePath] as RightFlavour;
      m_rightDetailsControl.SelectedRight = right;
    }

    /// <summary>
    /// A checkbox edit in the tree has already changed the tagged RightFlavour, so the details
    /// control is reassigned from the selected node to show the new roles.
    /// </summary>
    private void m_rightsTreeControl_MappingChanged(object sender, EventArgs e)
    {
      ChangesExists(true);
      var right = m_rightsTreeControl.NodeTags[m_rightsTreeControl.SelectedNode.ValuePath] as RightFlavour;
      m_rightDetailsControl.SelectedRight = right;
    }

    /// <summary>
    /// SaveChanges folds pending checkbox states into the rights before persisting them, and only
    /// then is the flag cleared.
    /// </summary>
    private void m_saveButton_Click(object sender, EventArgs e)
    {
      m_rightsTreeControl.SaveChanges();
      ChangesExists(false);
      UserMessage.ShowInfo(Localization.PermissionsHaveBeenSuccessfullySaved);
    }

    /// <summary>
    /// Stores the flavour edited in the details control in the tree's selected node, which also
    /// syncs that node's checkbox for the active role.
    /// </summary>
    private void m_rightDetailsControl_MappingChanged(object sender, EventArgs e)
    {
      m_rightsTreeControl.UpdateCurrentNode(m_rightDetailsControl.SelectedRight);
      ChangesExists(true);
    }

    #endregion

    /// <summary>
    /// Builds two borderless full-width tables: the first splits into equal halves for the tree and
    /// the details, and the second right-aligns the Save button.
    /// </summary>
    protected override void CreateChildControls()
    {
      base.CreateChildControls();

      var table = new HtmlTable();
      table.Attributes["width"] = "100%";
      table.Attributes["border"] = "0";
      table.Attributes["cellspacing"] = "0";
      table.Attributes["cellpadding"] = "0";
      var row = new HtmlTableRow();
      var cell = new HtmlTableCell() { Width = "50%" };

      cell.Controls.Add(m_rightsTreeControl);
      row.Cells.Add(cell);

      cell = new HtmlTableCell() { Width = "50%" };
      cell.Controls.Add(m_rightDetailsControl);
      row.Cells.Add(cell);

      table.Rows.Add(row);
      Controls.Add(table);

      table = new HtmlTable();
      table.Attributes["width"] = "100%";
      table.Attributes["border"] = "0";
      table.Attributes["cellspacing"] = "0";
      table.Attributes["cellpadding"] = "0";
      row = new HtmlTableRow();
      cell = new HtmlTableCell() { Width = "100%" };
      cell.Style[HtmlTextWriterStyle.TextAlign] = "right";
      cell.Controls.Add(m_saveButton);
      row.Cells.Add(cell);
      table.Rows.Add(row);
      Controls.Add(table);
    }

    /// <summary>
    /// Reads back the Pair from SaveControlState; only the unsaved-changes flag is restored.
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
          m_changesExists = controlState.ChangesExists;
        }
      }
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      // Required for the flag to survive postbacks through control state.
      Page.RegisterRequiresControlState(this);

      m_rightsTreeControl.AfterSelect += m_rightsTreeControl_AfterSelect;
      m_rightsTreeControl.MappingChanged += m_rightsTreeControl_MappingChanged;
      m_rightDetailsControl.MappingChanged += m_rightDetailsControl_MappingChanged;
      m_saveButton.Click += m_saveButton_Click;
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);

      m_saveButton.Text = Localization.Save;

      InitRolesCombo();
      // Reapplied on every request because the button's view state is off, so its Enabled value is
      // not kept between postbacks.
      m_saveButton.Enabled = m_changesExists;
    }

    protected override object SaveControlState()
    {
      return new Pair(
        base.SaveControlState(),
        new ControlState
          {
            ChangesExists = m_changesExists
          }
        );
    }

    /// <summary>
    /// Updates the flag and the button together, and only when the value actually differs.
    /// </summary>
    private void ChangesExists(bool changesExists)
    {
      if (changesExists != m_changesExists)
      {
        m_changesExists = changesExists;
        m_saveButton.Enabled = m_changesExists;
      }
    }

    private void InitRolesCombo()
    {
    }

    /// <summary>
    /// An empty value turns mapping mode off, and a value naming an existing role shows checkboxes
    /// for that role. A name the role manager does not know leaves the tree unchanged.
    /// </summary>
    private void SetMappings(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        m_rightsTreeControl.DisableMappings();
      }
      else if (RoleExist(value))
      {
        m_rightsTreeControl.SetRoleMappings(value);
      }
    }

    /// <summary>
    /// Waits on the role manager's asynchronous existence check and returns its result.
    /// </summary>
    private bool RoleExist(string value)
    {
      var r = ObjectBuilder.GetInstance<IRoleManager<BaseIdentityUser, BaseIdentityRole>>();
      var roleExist = r.RoleExistsAsync(value);
      return roleExist.Result;
    }

    /// <summary>
    /// Serializable so it can be stored in control state.
    /// </summary>
    [Serializable]
    private class ControlState
    {
      public bool ChangesExists { get; set; }
    }
  }
}
