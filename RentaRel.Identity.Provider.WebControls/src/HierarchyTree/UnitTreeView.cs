/*
 * Shows a hierarchy's name above a unit tree that loads its nodes on demand. The hierarchy id and
 * the selected path are kept in ViewState. The Hierarchy property fetches the hierarchy once per
 * control instance and, only while the service call or the raise runs, registers the caller's
 * SearchError, TreeEmpty or HierarchyEmpty actions. The tree's Refresh callback returns root nodes
 * from the loaded hierarchy and, for any other node, the children from a service lookup.
 * SetSelectedUnit builds a path of ancestor ids by walking Superior links, and BindData applies
 * that path when the tree has no selection. OnlyStructure hides the name row and the structure
 * label at render time.
 */
using System;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using HierarchyTree.DomainModel.Events;
using HierarchyTree.ServiceLayer.DataTransfer;
using HierarchyTree.ServiceLayer.Interfaces;
using RentaRel.Framework;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.HierarchyTree.Resources;

namespace RentaRel.Identity.Provider.WebControls.HierarchyTree
{
    public class UnitTreeView : BaseWebControl
    {
        private static IUnitTreeServices UnitTreeServices
        {
            get { return ObjectBuilder.GetInstance<IUnitTreeServices>(); }
        }

        private readonly string m_hierarchyKey = "HierarchyId";
        private readonly string m_treeKey = "TreePath";

        private HierarchyDT m_hierarchy;
        private TableCell m_name;
        private TableRow m_rowName;
        private TableCell m_structure;
        protected TreeViewControl m_Tree;

        /// <summary>
        /// These actions are attached to the domain events only inside the using blocks in this
        /// class, so each one fires only for events raised there.
        /// </summary>
        public Action SearchError;
        public Action TreeEmpty;
        public Action HierarchyEmpty;

        private HierarchyDT Hierarchy
        {
            get
            {
                // HierarchyEmpty is raised on every read of this property while no id is set,
                // because that case is not cached.
                if (!HierarchyId.HasValue)
                {
                    using (DomainEvents.HierarchyEmpty.Register(HierarchyEmpty))
                    {
                        DomainEvents.HierarchyEmpty.Raise();
                    }
                }

                // The result is cached only in the field, not in ViewState, so each new control
                // instance fetches it again.
                if (m_hierarchy == null)
                {
                    if (HierarchyId.HasValue)
                    {
                        using (DomainEvents.SearchError.Register(SearchError))
                        {
                            m_hierarchy = UnitTreeServices.GetHierarchyById(HierarchyId.Value);
                        }

                        // TreeEmpty is raised when a hierarchy is found but has no Roots.
                        if (m_hierarchy != null && m_hierarchy.Roots == null)
                        {
                            using (DomainEvents.TreeEmpty.Register(TreeEmpty))
                            {
                                DomainEvents.TreeEmpty.Raise();
                            }
                        }
                    }
                }

                return m_hierarchy;
            }
        }

        public int? HierarchyId
        {
            get { return ViewState[m_hierarchyKey] == null ? (int?)null : (int)ViewState[m_hierarchyKey]; }

            set { ViewState[m_hierarchyKey] = value; }
        }


        protected IPersonTreeServices PersonTreeServices
        {
            get { return ObjectBuilder.GetInstance<IPersonTreeServices>(); }
        }

        public bool OnlyStructure { get; set; }

        public int? SelectedItem
        {
            get
            {
                // Reads the selected node's Id, not SelectedValue. A non-numeric Id would make
                // Convert.ToInt32 throw a FormatException.
                return !string.IsNullOrEmpty(m_Tree.SelectedValue)
                     ? Convert.ToInt32(m_Tree.SelectedNode.Id)
                     : (int?)null;
            }
        }

        public string TreePath
        {
            get { return ViewState[m_treeKey] == null ? null : (string)ViewState[m_treeKey]; }

            set { ViewState[m_treeKey] = value; }
        }

        /// <summary>
        /// Both size properties are write-only and pass the value straight to the tree.
        /// </summary>
        public int TreeHeight
        {
            set { m_Tree.TreeHeight = value; }
        }

        public int TreeWidth
        {
            set { m_Tree.TreeWidth = value; }
        }

        /// <summary>
        /// The child controls are created here so that InitializeComponent can lay them out in
        /// OnInit. CSS_Label is set here because InitializeComponent reads it.
        /// </summary>
        public UnitTreeView()
        {
            m_Tree = new TreeViewControl();
            m_name = new TableCell();
            m_structure = new TableCell();
            m_rowName = new TableRow();

            CSS_Label = "CSS_Label";
        }

        protected override void OnInit(EventArgs e)
        {
            // The layout is built before base.OnInit runs, and the Refresh handler is wired to the
            // tree after that.
            InitializeComponent();
            base.OnInit(e);
            m_Tree.Refresh += m_Tree_Refresh;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            BindData();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SetVisibility();
        }

        public void SetSelectedUnit(int a_unit)
        {
            // Example: unit 7 has superior 3, whose superior 1 has none. CreatePath(7) returns
            // "1|3|", so TreePath becomes "1|3|7"; -1 is stored as "-1".
            if (a_unit != -1)
                TreePath = CreatePath(a_unit) + a_unit;
            else TreePath = "-1";
        }

        public string CSS_Label { get; set; }

        private void BindData()
        {
            if (Hierarchy != null)
            {
                m_name.Text = TextHtmlEncoder.HtmlEncodeForLabel(Hierarchy.Name);

                // The stored path is applied only when the tree has no selection, so a selection
                // made on a postback is not overwritten.
                if (string.IsNullOrEmpty(m_Tree.SelectedValue))
                    m_Tree.SetSelectedValue(TreePath);
            }
        }

        /// <summary>
        /// Recurses from the unit up to the root, making one service call per ancestor, and writes
        /// each ancestor id followed by "|".
        /// </summary>
        private string CreatePath(int? a_id)
        {
            string path = "";

            var superiorId = FindInTree(a_id);

            if (superiorId != null)
            {
                path = string.Format("{0}{1}|", CreatePath(superiorId),
                                     superiorId);
            }

            return path;
        }

        private int? FindInTree(int? a_childId)
        {
            if (a_childId != null)
            {
                // Needs HierarchyId to be set, because reading .Value on an empty int? throws
                // InvalidOperationException.
                var item = UnitTreeServices.GetHierarchyItem(HierarchyId.Value, a_childId.Value, null, null);
                if (item != null && item.Superior != null)
                    return item.Superior.Id;
            }

            return null;
        }

        private void InitializeComponent()
        {
            var table = new Table
            {
                Width = new Unit(100, UnitType.Percentage),
                Style = { [HtmlTextWriterStyle.TextAlign] = "left" },
                CellSpacing = 0,
                CellPadding = 4
            };

            var cell = new TableCell();
            var table2 = new Table();
            table2.CellPadding = 1;
            table2.CellSpacing = 1;

            var row = new TableRow();

            var cell1 = new TableCell();
            cell1.Text = PolishResources.HierarchyName + ": ";
            cell1.ColumnSpan = 1;
            cell1.CssClass = "CSS_Label";
            row.Cells.Add(cell1);

            m_name.CssClass = "CSS_Text";
            row.Cells.Add(m_name);

            table2.Rows.Add(row);
            cell.Controls.Add(table2);
            m_rowName.Cells.Add(cell);
            table.Rows.Add(m_rowName);

            var rowSecond = new TableRow();

            m_structure.Width = new Unit(30, UnitType.Percentage);
            m_structure.ColumnSpan = 1;
            m_structure.CssClass = CSS_Label;
            m_structure.Height = new Unit(150);
            m_structure.Text = PolishResources.HierarchyStructure;
            rowSecond.Cells.Add(m_structure);
            table.Rows.Add(rowSecond);


            var rowThird = new TableRow();
            cell = new TableCell { Width = new Unit(70, UnitType.Percentage), CssClass = CSS_Label, Height = new Unit(150) };

            m_Tree.Visible = true;
            m_Tree.ID = "m_Tree";
            cell.Controls.Add(m_Tree);


            rowThird.Cells.Add(cell);
            table.Rows.Add(rowThird);

            Controls.Add(table);
        }

        /// <summary>
        /// When a_bSource is true, it lists the loaded hierarchy's roots. Otherwise it lists the
        /// subordinates of the item whose id is a_strCurentID. Without a HierarchyId the list is
        /// empty.
        /// </summary>
        private void m_Tree_Refresh(bool a_bSource, string a_strCurentID, Collection<string> a_lstPath,
                                   out Collection<ITreeViewItem> a_lstChildren)
        {
            var lstChildren = new Collection<ITreeViewItem>();

            if (HierarchyId.HasValue)
            {
                if (a_bSource)
                {
                    if (Hierarchy != null && Hierarchy.Roots != null)
                    {
                        // Roots may be null when TreeEmpty was raised, and then no items are
                        // listed.
                        foreach (var d in Hierarchy.Roots)
                        {
                            var item = new TreeViewControlItem();
                            item.Id = d.Id.ToString();
                            item.Text = d.Name;
                            // HasChildren comes from the count alone, so the tree can show an
                            // expander without loading the children.
                            item.HasChildren = d.SubordinatesCount > 0;
                            item.Expanded = true;

                            lstChildren.Add(item);
                        }
                    }
                }
                else
                {
                    using (DomainEvents.SearchError.Register(SearchError))
                    {
                        // a_strCurentID is converted back to an int, since node ids are produced
                        // here with d.Id.ToString().
                        foreach (var d in UnitTreeServices.GetHierarchyItem(HierarchyId.Value,
                                                             Convert.ToInt32(a_strCurentID), null, null).Subordinates)
                        {
                            var item = new TreeViewControlItem();
                            item.Id = d.Id.ToString();
                            item.Text = d.Name;
                            item.HasChildren = d.SubordinatesCount > 0;
                            item.Expanded = true;

                            lstChildren.Add(item);
                        }
                    }
                }
            }

            a_lstChildren = lstChildren;
        }

        private void SetVisibility()
        {
            // Applied at prerender so that an OnlyStructure value set at any point before
            // rendering still takes effect.
            m_rowName.Visible = !OnlyStructure;
            m_structure.Visible = !OnlyStructure;
        }
    }
}
