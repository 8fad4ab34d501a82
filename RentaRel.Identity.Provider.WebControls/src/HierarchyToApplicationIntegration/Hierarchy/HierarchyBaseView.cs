/*
 * Shows one hierarchy as a tree, with a header label for its name, a tree view whose nodes are
 * loaded on demand from the hierarchy service, and a back button that can be hidden. On a first
 * request InitControl takes the hierarchy id and application name from the navigation parameters
 * and keeps them in ViewState. The Hierarchy property loads the record for that id once and caches
 * it in a field, sending search errors to the Error action. Event handlers then fill the name
 * label, hide the tree when no record was loaded and supply tree nodes level by level.
 */
namespace RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Hierarchy
{
    using Unit = System.Web.UI.WebControls.Unit;
    using System;
    using System.Collections.ObjectModel;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using RentaRel.Framework;
    using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
    using RentaRel.Framework.Web.Core.WebControls;
    using RentaRel.Framework.Web.WebControls;
    using RentaRel.Identity.Provider.WebControls.Common;
    using global::HierarchyToApplicationIntegration.DomainModel;
    using global::HierarchyToApplicationIntegration.DomainModel.Events;
    using global::HierarchyToApplicationIntegration.ServiceLayer.DataTransfer;
    using global::HierarchyToApplicationIntegration.ServiceLayer.Interfaces;

    public class HierarchyBaseView<T> : NavigableMessageControl
        where T : HierarchyElement<T>
    {
        /// <summary>
        /// Pozwala na ustalenie widoczności przycisku Powrót
        /// </summary>
        public bool? BackVisible { get; set; }

        /// <summary>
        /// Gets DTO "Linia".
        /// </summary>
        public HierarchyDT Hierarchy
        {
            get
            {
                // The record is fetched once and cached in m_hierarchy. Without an id, or when the
                // service returns null, the property stays null and the next read tries the lookup
                // again.
                if (m_hierarchy == null)
                {
                    if (HierarchyId != null)
                    {
                        // During the lookup, SearchError is routed to Error, which adds an error
                        // message; the registration is disposed when the block ends.
                        using (DomainEvents.SearchError.Register(Error))
                        {
                            m_hierarchy = HierarchyService.GetHierarchyById((int)this.HierarchyId);
                        }
                    }
                }

                return m_hierarchy;
            }
        }

        /// <summary>
        /// Gets or sets hierarchyId - identifier of hierarchy.
        /// </summary>
        public int? HierarchyId
        {
            get
            {
                // Stored as an int? in ViewState under the same key as the navigation parameter; a
                // missing entry means no hierarchy is selected.
                if (this.ViewState[m_hierarchyKey] == null)
                {
                    return null;
                }

                return (int?)this.ViewState[m_hierarchyKey];
            }

            set
            {
                this.ViewState[m_hierarchyKey] = value;
            }
        }

        /// <summary>
        /// Gets or sets ApplicationName - Name of Application.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                // Returns empty text when no name has been stored.
                if (this.ViewState[m_ApplicationNameKey] == null)
                {
                    return string.Empty;
                }

                return (string)this.ViewState[m_ApplicationNameKey];
            }

            set
            {
                this.ViewState[m_ApplicationNameKey] = value;
            }
        }

        /// <summary>
        /// Gets połączenie z surową warstwą biznesową drzewo linijek bazowych
        /// </summary>
        public IHierarchyServices<T> HierarchyService
        {
            get
            {
                // Resolved from ObjectBuilder each time it is read; the closed generic type picks
                // the service for T.
                return ObjectBuilder.GetInstance<IHierarchyServices<T>>();
            }
        }

        /// <summary>
        /// The controls are created here, not in CreateChildControls, so that OnInit can attach
        /// their event handlers before the child tree is built.
        /// </summary>
        protected HierarchyBaseView()
        {
            m_back = new Button();
            m_Tree = new TreeViewControl();
            m_ApplicationName = new Label();
            m_HierarchyName = new Label();
            // Error adds a generic message of type ERROR; the Hierarchy getter registers it for
            // search errors.
            Error = () =>
                {
                    AddMessage(Resources.PolishResources.ErrorOccured, VALIDATOR_TYPE.ERROR);
                };
        }

        /// <summary>
        /// Creates child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Table m_Table = new Table();
            m_Table.Width = Unit.Percentage(100);
            m_Table.Style[HtmlTextWriterStyle.TextAlign] = "left";
            m_Table.CellSpacing = 0;
            m_Table.CellPadding = 2;

            Table m_tableHeader = new Table();
            m_tableHeader.Style[HtmlTextWriterStyle.TextAlign] = "center";
            TableRow m_Row2 = new TableRow();
            TableCell m_cellHierarchy = new TableCell();
            m_cellHierarchy.Text = Resources.PolishResources.HierarchyName + ":";
            m_cellHierarchy.CssClass = "CSS_Label";
            m_cellHierarchy.Style[HtmlTextWriterStyle.TextAlign] = "left";
            m_Row2.Cells.Add(m_cellHierarchy);
            m_cellHierarchy = new TableCell();
            m_cellHierarchy.CssClass = "CSS_Text";
            m_cellHierarchy.Style[HtmlTextWriterStyle.TextAlign] = "left";
            m_cellHierarchy.Controls.Add(m_HierarchyName);
            m_Row2.Cells.Add(m_cellHierarchy);
            // Default text until the Load handler replaces it with the hierarchy's name.
            m_HierarchyName.Text = Resources.PolishResources.None;
            m_tableHeader.Rows.Add(m_Row2);
            this.Controls.Add(m_tableHeader);

            TableRow m_Row = new TableRow();
            TableCell m_Cell = new TableCell();
            m_Row = new TableRow();
            // Kept in a field so the PreRender handler can hide the tree cell when no hierarchy
            // was loaded.
            m_treeCell = new TableCell();
            m_treeCell.Width = Unit.Percentage(100);
            m_treeCell.ColumnSpan = 2;
            m_treeCell.Height = Unit.Pixel(150);
            m_Tree.Visible = true;
            m_Tree.TreeHeight = 120;
            m_treeCell.Controls.Add(m_Tree);
            m_Row.Cells.Add(m_treeCell);
            m_Table.Rows.Add(m_Row);
            m_Row = new TableRow();
            m_Cell = new TableCell();
            m_Cell.Width = Unit.Percentage(100);
            m_Cell.CssClass = "CSS_Label";
            m_Cell.ColumnSpan = 2;
            m_Cell.Style[HtmlTextWriterStyle.TextAlign] = "right";
            m_back.Text = Resources.PolishResources.Back;
            m_back.CssClass = "CSS_Button";
            m_Cell.Controls.Add(m_back);
            m_Row.Cells.Add(m_Cell);
            m_Table.Rows.Add(m_Row);
            // Adding at index Count places the table after the header and after anything the base
            // class created.
            this.Controls.AddAt(this.Controls.Count, m_Table);
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            m_Tree.Refresh += this.m_Tree_Refresh;
            m_back.Click += this.m_back_Click;
            this.m_back.Load += this.m_back_Load;
            this.m_HierarchyName.Load += this.m_HierarchyName_Load;
            this.m_HierarchyName.PreRender += this.m_HierarchyName_PreRender;
        }

        private void m_HierarchyName_PreRender(object sender, EventArgs e)
        {
            // Hides the tree when no hierarchy could be loaded, for example when no valid id was
            // passed.
            if (Hierarchy == null)
            {
                m_treeCell.Visible = false;
            }
        }

        private void m_HierarchyName_Load(object sender, EventArgs e)
        {
            if (Hierarchy != null)
            {
                m_HierarchyName.Text = TextHtmlEncoder.HtmlEncodeForLabel(this.Hierarchy.Name);
            }
        }

        private void m_back_Load(object sender, EventArgs e)
        {
            this.m_back.Visible = BackVisible.HasValue ? (bool)this.BackVisible : true;
        }

        /// <summary>
        /// Inicjalizuje kontrolkę.
        /// </summary>
        /// <param name="a_NavigationArg">Obiekt z parametrami nawigacyjnymi.</param>
        public override void InitControl(RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);
            if (this.Page.IsPostBack)
            {
                return;
            }

            // A non-numeric id stores null, so the view acts as if no hierarchy was given: "12"
            // stores 12, "abc" stores null.
            if (a_NavigationArg.Params.ContainsKey(m_hierarchyKey))
            {
                int hierarchyId;
                this.HierarchyId = int.TryParse(a_NavigationArg.Params[m_hierarchyKey], out hierarchyId) ? (int?)hierarchyId : null;
            }

            if (a_NavigationArg.Params.ContainsKey(m_ApplicationNameKey))
            {
                this.ApplicationName = a_NavigationArg.Params[m_ApplicationNameKey];
                // The raw name is kept in ViewState; only the label text is encoded.
                this.m_ApplicationName.Text = HttpUtility.HtmlEncode(this.ApplicationName);
            }
        }

        private void m_back_Click(object sender, EventArgs e)
        {
            MovePrev(new RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation());
        }

        private void m_Tree_Refresh(System.Boolean a_bSource, System.String a_strCurentID, System.Collections.ObjectModel.Collection<System.String> a_lstPath, out System.Collections.ObjectModel.Collection<ITreeViewItem> a_lstChildren)
        {
            Collection<ITreeViewItem> lstTree = new Collection<ITreeViewItem>();
            // Without an id the tree gets an empty list of children.
            if (this.HierarchyId != null)
            {
                // When a_bSource is true the top level is built from the loaded hierarchy's roots;
                // otherwise the children of the node a_strCurentID are fetched from the service.
                if (a_bSource)
                {
                    foreach (var item in this.Hierarchy.Roots)
                    {
                        TreeViewControlItem m_Item = new TreeViewControlItem();
                        m_Item.Id = item.Id.ToString();
                        m_Item.Text = item.Name;
                        // HasChildren follows the subordinate count, so a node with 0 subordinates
                        // is reported as a leaf; every node is marked expanded.
                        m_Item.HasChildren = item.SubordinatesCount > 0;
                        m_Item.Expanded = true;
                        lstTree.Add(m_Item);
                    }
                }
                else
                {
                    // The node id text is converted to an int to look up that item within the
                    // current hierarchy.
                    foreach (var item in this.HierarchyService.GetHierarchyItem((int)this.HierarchyId, Convert.ToInt32(a_strCurentID)).Subordinates)
                    {
                        TreeViewControlItem m_Item = new TreeViewControlItem();
                        m_Item.Id = item.Id.ToString();
                        m_Item.Text = item.Name;
                        m_Item.HasChildren = item.SubordinatesCount > 0;
                        m_Item.Expanded = true;
                        lstTree.Add(m_Item);
                    }
                }
            }

            a_lstChildren = lstTree;
        }

        #region FileControls
        private Button m_back;
        protected TreeViewControl m_Tree;
        protected Label m_ApplicationName;
        protected Label m_HierarchyName;
        #endregion

        #region PrivateVars

        private HierarchyDT m_hierarchy;
        /// <summary>
        /// Used both as the ViewState key and as the navigation parameter name; the application
        /// name key below works the same way.
        /// </summary>
        private readonly string m_hierarchyKey = "HierarchyId";
        private readonly string m_ApplicationNameKey = "ApplicationNameKey";
        private TableCell m_treeCell;
        /// <summary>
        /// Odpowiada za wyświetlenie błędu walidacji
        /// </summary>
        protected Action Error;
        #endregion
    }
}
