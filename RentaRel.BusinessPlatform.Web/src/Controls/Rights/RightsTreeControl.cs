/*
 * An abstract ASP.NET server control wraps a TreeView of rights that is rebuilt on every request
 * and keeps its state across postbacks through control state rather than view state.
 * CreateChildControls adds the tree and calls InitTree, which clears it, lets the subclass fill it
 * through BuildTree and expands every node. CreateSubNodes turns a flat list of RightDefinitions
 * into nested nodes by ParentId and records a RightFlavour for each node's value path in
 * m_nodeTags. Control state stores the selected node's value path together with that tag
 * dictionary, and reapplies both on load. A selection change raises AfterSelect, and if nothing is
 * selected by prerender the first top-level node is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;

using System.Web.UI.WebControls;

using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Rights.Contracts;

namespace RentaRel.BusinessPlatform.Web.Controls.Rights
{
	[DefaultProperty("SelectedNode")]
	[ToolboxData("<{0}:RightsTreeControl runat=\"server\"></{0}:RightsTreeControl>")]
	public abstract class RightsTreeControl : VbpBaseWebControl
	{
		#region ControlState

		[Serializable]
		private class ControlState
		{
			#region private members

			private string selectedNode;
			private IDictionary<string, object> nodeTags;

			#endregion

			#region public properties

			public IDictionary<string, object> NodeTags
			{
				get { return nodeTags; }
				set { nodeTags = value; }
			}

			public string SelectedNode
			{
				get { return selectedNode; }
				set { selectedNode = value; }
			}

			#endregion
		}

		#endregion

		#region public properties

		public IDictionary<string, object> NodeTags
		{
			get { return m_nodeTags; }
		}

		public TreeNode SelectedNode
		{
			get { return m_treeView.SelectedNode; }
		}

		#endregion

		#region protected methods

		protected abstract void BuildTree();

		#endregion

		#region construstors

		public RightsTreeControl()
			: base()
		{
			m_treeView = new System.Web.UI.WebControls.TreeView();

			m_treeView.ID = "tv";
			// The tree's own view state is off because InitTree rebuilds the nodes on each request
			// and the selection comes back through control state.
			m_treeView.EnableViewState = false;
			m_treeView.Height = Unit.Pixel(500);
			m_treeView.Style[HtmlTextWriterStyle.Overflow] = "auto";
			m_treeView.SelectedNodeStyle.Font.Bold = true;
			m_treeView.CssClass = "CSS_TextBox";
			m_treeView.Width = Unit.Percentage(98);
		}

		#endregion

		#region private methods

		private void m_treeView_SelectedNodeChanged(object sender, EventArgs e)
		{
			OnAfterSelect(new TreeNodeEventArgs(m_treeView.SelectedNode));
		}

		#endregion

		#region protected methods

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			Controls.Add(m_treeView);

			InitTree();
		}

		protected override void LoadControlState(object savedState)
		{
			Pair ss = (savedState as Pair);

			if (ss != null)
			{
				base.LoadControlState(ss.First);

				ControlState state = (ss.Second as ControlState);

				if (state != null)
				{
					// FindNode searches by value path, so the selection is restored only if the
					// tree already holds the rebuilt nodes at this point; otherwise it is silently
					// skipped.
					TreeNode node = m_treeView.FindNode(state.SelectedNode);

					if (node != null)
					{
						node.Select();
					}

					// The whole dictionary is replaced, and CreateSubNodes adds a RightFlavour
					// only for paths not yet present, so restored tags win over fresh ones for the
					// same path.
					m_nodeTags = state.NodeTags;
				}
			}
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			Page.RegisterRequiresControlState(this);

			m_treeView.SelectedNodeChanged += m_treeView_SelectedNodeChanged;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (m_treeView.SelectedNode == null)
			{
				SelectFirstNode();
			}
		}

		protected override object SaveControlState()
		{
			return new Pair(
				base.SaveControlState(),
				new ControlState
				{
					SelectedNode = (m_treeView.SelectedNode != null) ? m_treeView.SelectedNode.ValuePath : string.Empty,
					NodeTags = m_nodeTags
				}
			);
		}

		#endregion

		#region public methods

		public virtual void InitTree()
		{
			m_treeView.Nodes.Clear();

			BuildTree();

			m_treeView.ExpandAll();
		}

		protected virtual TreeNode CreateRootNode(TreeNodeCollection a_nodes)
		{
			TreeNode node = new TreeNode("/", string.Empty);

			m_treeView.Nodes.Add(node);
			m_nodeTags[node.ValuePath] = null;

			return node;
		}

		protected virtual void CreateSubNodes(TreeNodeCollection a_nodes, Guid? a_parentId, IEnumerable<RightDefinition> a_rightDefinitions)
		{
			// A null parent id picks the top-level rights, and each level rescans the full list.
			// Example: A (ParentId null) and B (ParentId A's Id) give node A with child B, whose
			// value path is A's Id, the path separator, then B's Id.
			IEnumerable<RightDefinition> childRights = a_rightDefinitions.Where(r => (r.ParentId == a_parentId));

			foreach (RightDefinition ri in childRights)
			{
				TreeNode node = new TreeNode(ri.Info.Name, ri.Info.Id.ToString());

				node.ToolTip = ri.Description;

				a_nodes.Add(node);

				if (!m_nodeTags.ContainsKey(node.ValuePath))
				{
					m_nodeTags[node.ValuePath] = new RightFlavour(ri);
				}

				CreateSubNodes(node.ChildNodes, ri.Info.Id, a_rightDefinitions);
			}
		}

		protected virtual void OnAfterSelect(TreeNodeEventArgs e)
		{
			TreeNodeEventHandler handler = AfterSelect;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		public event TreeNodeEventHandler AfterSelect;

		protected void SelectFirstNode()
		{
			if (m_treeView.Nodes.Count > 0)
			{
				m_treeView.Nodes[0].Select();
			}
		}

		#endregion

		#region protected members

		protected TreeView m_treeView;

		protected IDictionary<string, object> m_nodeTags = new Dictionary<string, object>();

		#endregion
	}
}
