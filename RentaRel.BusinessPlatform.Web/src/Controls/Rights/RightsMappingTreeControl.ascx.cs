/*
 * Extends the rights tree with per-role checkboxes. Once a role is chosen, each non-group right's
 * checkbox shows whether the role is mapped to it, and a group node is checked when all its
 * children are. A client script posts back on every checkbox click, and OnPreRender parses that
 * postback to find the clicked node, cascade its state to its descendants and write checkbox
 * states into the tagged RightFlavour role lists. The active role and checkbox mode live in
 * control state, and every role switch, disable or save first flushes the current checkbox states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Web.Controls.Rights
{
  [ToolboxData("<{0}:RightsMappingTreeControl runat=\"server\"></{0}:RightsMappingTreeControl>")]
  public class RightsMappingTreeControl : RightsTreeControl
  {
    /// <summary>
    /// Filled and emptied within SaveChanges.
    /// </summary>
    private readonly List<RightFlavour> m_rightMappingsToSave = new List<RightFlavour>();
    private string m_currentRole;

    public RightsMappingTreeControl()
    {
      m_treeView.EnableClientScript = true;
    }

    public event EventHandler MappingChanged;

    #region Overriden 

    /// <summary>
    /// Under the root, adds nodes for the definitions returned by IRights.GetAllDefinitions.
    /// </summary>
    protected override void BuildTree()
    {
      var rootNode = CreateRootNode(null);
      var rights = ObjectBuilder.GetInstance<IRights>();
      CreateSubNodes(rootNode.ChildNodes, null, rights.GetAllDefinitions(false));
    }

    protected override void LoadControlState(object savedState)
    {
      var controlStateInfo = savedState as Pair;
      if (controlStateInfo != null)
      {
        base.LoadControlState(controlStateInfo.First);
        var controlState = controlStateInfo.Second as ControlState;
        if (controlState != null)
        {
          m_treeView.ShowCheckBoxes = controlState.ShowCheckBoxes;
          m_currentRole = controlState.CurrentRole;
        }
      }
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      Page.RegisterRequiresControlState(this);
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      // Any click inside the tree runs the script, but only checkbox clicks post back, with the
      // checkbox id as the event target.
      m_treeView.Attributes["onclick"] = "treeNodeCheckChanged(event)";
      var treeNodeCheckChangedScript = new StringBuilder();
      treeNodeCheckChangedScript
        .Append("function treeNodeCheckChanged(chkevent) ")
        .Append("{ var o;")
        .Append(" if (chkevent.srcElement) { o = chkevent.srcElement; }")
        .Append(" else if (chkevent.target) { o = chkevent.target; }")
        .Append(" if (o.tagName == \"INPUT\" && o.type == \"checkbox\") { __doPostBack(o.id, o.value); }")
        .Append("}");
      Page.ClientScript.RegisterClientScriptBlock(GetType(), "treeNodeCheckChanged", treeNodeCheckChangedScript.ToString(), true);

      // Runs here because by PreRender the tree has already loaded the posted checkbox states.
      ProcessTreeNodeCheckChangedRequest();
    }

    protected override object SaveControlState()
    {
      return new Pair(
        base.SaveControlState(),
        new ControlState
          {
            ShowCheckBoxes = m_treeView.ShowCheckBoxes,
            CurrentRole = m_currentRole
          }
        );
    }

    #endregion

    #region Public 

    /// <summary>
    /// Flushes the active role's checkboxes before forgetting the role, then hides the checkboxes
    /// and expands the tree.
    /// </summary>
    public void DisableMappings()
    {
      UpdateCurrentMappings();
      m_currentRole = null;
      m_treeView.ShowCheckBoxes = TreeNodeTypes.None;
      m_treeView.ExpandAll();
    }

    /// <summary>
    /// Flushes the current checkboxes, collects every flagged flavour in the tree and sends their
    /// definitions to IRights.Update, then clears the flags and the list.
    /// </summary>
    public void SaveChanges()
    {
      UpdateCurrentMappings();
      CollectRightMappingsToSave(m_treeView.Nodes);
      var rights = ObjectBuilder.GetInstance<IRights>();
      rights.Update(m_rightMappingsToSave.Select(r => r.Right));
      m_rightMappingsToSave.ForEach(r => r.IsChanged = false);
      m_rightMappingsToSave.Clear();
    }

    /// <summary>
    /// The previous role's checkbox states must be written back before m_currentRole changes;
    /// otherwise they would be lost or credited to the new role. Node checks compare role names
    /// ignoring case.
    /// </summary>
    public void SetRoleMappings(string a_selectedRole)
    {
      UpdateCurrentMappings();
      m_currentRole = a_selectedRole;

      m_treeView.ShowCheckBoxes = TreeNodeTypes.All;
      CheckNodes(m_treeView.Nodes, r => r.Right.Roles.Any(m => string.Compare(m, a_selectedRole, true) == 0));
    }

    /// <summary>
    /// Replaces the tag of the selected node. When a role is active, the node's checkbox follows
    /// whether that role is in the new role list.
    /// </summary>
    public void UpdateCurrentNode(RightFlavour a_right)
    {
      m_nodeTags[m_treeView.SelectedNode.ValuePath] = a_right;
      if (m_currentRole != null)
      {
        m_treeView.SelectedNode.Checked = a_right.Right.Roles.Contains(m_currentRole);
      }
    }

    protected virtual void OnMappingChanged(EventArgs e)
    {
      var mappingChanged = MappingChanged;
      if (mappingChanged != null) mappingChanged(this, e);
    }

    #endregion

    #region Private

    private void CheckAll(TreeNodeCollection a_nodes, bool a_checked)
    {
      foreach (var n in a_nodes.Cast<TreeNode>())
      {
        n.Checked = a_checked;
        CheckAll(n.ChildNodes, a_checked);
      }
    }

    /// <summary>
    /// Checks each non-group right by the condition, and checks a group or untagged node when all
    /// its children are checked. It returns true only if every node in the collection ended checked
    /// and there is at least one node. The assignment runs for every node, so no subtree is skipped
    /// after a false. Example: a group with X (has the role) and Y (does not) gives X checked, Y
    /// unchecked and the group unchecked; an empty group stays unchecked.
    /// </summary>
    private bool CheckNodes(TreeNodeCollection a_nodes, Func<RightFlavour, bool> a_condition)
    {
      var result = true;
      foreach (var node in a_nodes.Cast<TreeNode>())
      {
        var right = m_nodeTags[node.ValuePath] as RightFlavour;
        if (right != null && !right.Right.IsGroup)
        {
          result &= (node.Checked = a_condition(right));
        }
        else
        {
          result &= (node.Checked = CheckNodes(node.ChildNodes, a_condition));
        }
      }

      return result && a_nodes.Count > 0;
    }

    /// <summary>
    /// Walks the whole tree depth first and adds every tag flagged IsChanged.
    /// </summary>
    private void CollectRightMappingsToSave(TreeNodeCollection a_treeNodes)
    {
      foreach (TreeNode node in a_treeNodes)
      {
        var right = m_nodeTags[node.ValuePath] as RightFlavour;
        if (right != null && right.IsChanged)
        {
          m_rightMappingsToSave.Add(right);
        }
        CollectRightMappingsToSave(node.ChildNodes);
      }
    }

    /// <summary>
    /// Counts nodes in depth-first pre-order, decrementing the index and returning the node where
    /// it drops below zero. For a root with children A and B, index 0 is the root, 1 is A and 2 is
    /// B; an index past the last node returns null.
    /// </summary>
    private TreeNode FindNode(TreeNodeCollection a_nodes, ref int a_nodeIndex)
    {
      foreach (TreeNode node in a_nodes)
      {
        if (--a_nodeIndex < 0) return node;
        var treeNode = FindNode(node.ChildNodes, ref a_nodeIndex);
        if (treeNode != null) return treeNode;
      }

      return null;
    }

    /// <summary>
    /// The event target must be the tree's client ID followed by "n", a node index and "CheckBox";
    /// a target ending in "n5CheckBox" after the tree's ID gives index 5. Any other target, or an
    /// index that is not a number, is ignored.
    /// </summary>
    private void ProcessTreeNodeCheckChangedRequest()
    {
      var evtTarget = Page.Request.Params["__EVENTTARGET"];
      if (string.IsNullOrEmpty(evtTarget)) return;
      if (!evtTarget.EndsWith("CheckBox")) return;

      var checkBoxId = string.Format("{0}n", m_treeView.ClientID);
      if (!evtTarget.StartsWith(checkBoxId)) return;

      var nodeIndex = evtTarget.Substring(checkBoxId.Length, evtTarget.Length - checkBoxId.Length - "CheckBox".Length);
      if (string.IsNullOrEmpty(nodeIndex)) return;
      var nIndex = -1;
      if (!int.TryParse(nodeIndex, out nIndex)) return;

      var node = FindNode(m_treeView.Nodes, ref nIndex);
      if (node != null)
      {
        // The clicked node's state is copied to all descendants before role lists are updated, so
        // checking a group maps the role to every right under it.
        CheckAll(node.ChildNodes, node.Checked);
        UpdateCurrentMappings();
        OnMappingChanged(new TreeNodeEventArgs(node));
      }
    }

    private void UpdateCurrentMappings()
    {
      if (!string.IsNullOrEmpty(m_currentRole))
      {
        UpdateRoleMappings(m_treeView.Nodes, m_currentRole);
      }
    }

    /// <summary>
    /// For each non-group right, adds the role when the node is checked and the role is missing, or
    /// removes it when the node is unchecked and the role is present. IsChanged is set only on a
    /// real change, and recursion covers all children.
    /// </summary>
    private void UpdateRoleMappings(TreeNodeCollection a_nodes, string a_role)
    {
      foreach (var node in a_nodes.Cast<TreeNode>())
      {
        var right = m_nodeTags[node.ValuePath] as RightFlavour;
        if (right != null && !right.Right.IsGroup)
        {
          if (node.Checked)
          {
            if (!right.Right.Roles.Contains(a_role))
            {
              right.Right.Roles.Add(a_role);
              right.IsChanged = true;
            }
          }
          else if (right.Right.Roles.Contains(a_role))
          {
            right.Right.Roles.Remove(a_role);
            right.IsChanged = true;
          }
        }

        UpdateRoleMappings(node.ChildNodes, a_role);
      }
    }

    #endregion

    /// <summary>
    /// Keeps the active role and the checkbox mode across postbacks.
    /// </summary>
    [Serializable]
    private class ControlState
    {
      public string CurrentRole { get; set; }

      public TreeNodeTypes ShowCheckBoxes { get; set; }
    }
  }
}
