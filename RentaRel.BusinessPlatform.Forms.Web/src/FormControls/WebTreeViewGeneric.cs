/*
 * Shows a Kendo tree view whose nodes load on demand from the page that hosts it. WebTreeView
 * picks a population strategy from its tree mode and places a KendoTreeViewControl and a hidden
 * field in its controls. It answers the tree's Refresh delegate by passing the resolved node id to
 * that strategy. On the client, the tree reads from a link to the current form and adds its
 * ClientID, level and node id; the matching KendoTreeViewControl spots that request while creating
 * child controls and ends the response with a JSONP reply. The selection is kept as a JSON array
 * of node ids in the hidden field and is turned back into a node by reloading its parent's
 * children.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System;
    using RentaRel.BusinessPlatform.Common.DynamicValues;
    using RentaRel.BusinessPlatform.Common.Web.Interfaces;
    using RentaRel.BusinessPlatform.Common.Web.Security;
    using RentaRel.BusinessPlatform.Forms.Attributes;
    using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
    using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
    using VTS2.Base.Data;
    using RentaRel.BusinessPlatform.Common.Utility;
    using System.Globalization;
    using Newtonsoft.Json.Linq;
    using RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers;
    using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
    using ControlInterfaces.AdditionalInterfaces;
    using Newtonsoft.Json;
    using System.Collections.ObjectModel;
    using System.Web;
    using System.Linq;
    using System.Text.RegularExpressions;
    using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
    using RentaRel.BusinessPlatform.Common.Navigation.Data;
    using RentaRel.Framework;
    using RentaRel.VersionServer;

    /// <summary>
    /// Node shape sent to the Kendo data source. Only id, text and hasChildren are serialized,
    /// while Path (the ids of the node's ancestors) and Classes stay on the server.
    /// </summary>
    public class KendoTreeViewItem
    {
        [JsonProperty("id")]
        public object Id { get; set; }
        [JsonProperty("text")]
        public object Text { get; set; }
        [JsonProperty("hasChildren")]
        public bool HasChildren { get; set; }
        [JsonIgnore]
        public List<string> Path { get; set; }
        [JsonIgnore]
        public string Classes { get; set; }
    }

    public class KendoTreeViewControl : KendoBaseControl
    {
        /// <summary>
        /// Loader signature: source is true for top-level nodes, currentID names the node whose
        /// children are wanted, and level is the requested depth.
        /// </summary>
        public delegate Collection<KendoTreeViewItem> KendoTreeViewRefreshHandler(bool source, string currentID, int level);

        /// <summary>
        /// Holds the selection written by the client-side select handler. It is added to the parent
        /// WebTreeView's controls, not to this control, and its client id serves as this control's
        /// ValidClientId.
        /// </summary>
        readonly HiddenField _innerControl = new HiddenField();
        private WebTreeView _parentControl;

        /// <summary>
        /// The address builder is resolved from the object builder on the first read of
        /// ControlArguments.
        /// </summary>
        readonly Lazy<IAddressBuilder<FormNavigationData>> _addressBuilder =
            new Lazy<IAddressBuilder<FormNavigationData>>(ObjectBuilder.GetInstance<IAddressBuilder<FormNavigationData>>);

        public KendoTreeViewItem SelectedNode
        {
            get
            {
                // The hidden field holds the JSON array written by the select handler, for example
                // ["7","12"] for node 12 under node 7.
                var path = Newtonsoft.Json.JsonConvert.DeserializeObject<Collection<string>>(this._innerControl.Value);
                if (path == null)
                    return null;
                // A root node is reloaded through a root request; deeper nodes use the previous
                // id in the path. With ["7","12"] the parent is "7" at level 1.
                var parentID = path.Count == 1 ? this.ParentControl.Form.DataAccess.Element.Id.ToString() : path.ElementAt(path.Count - 2);
                var id = path.Last();
                // The node is found by reloading its parent's children and matching the id as a
                // string. If the id is absent, the result is null; if it appears more than once,
                // SingleOrDefault throws.
                var node = this.Refresh(path.Count == 1, parentID, path.Count - 1).SingleOrDefault(x => (string)x.Id == id);
                // Path keeps only the ancestor ids: ["7","12"] yields ["7"], and a root selection
                // yields an empty list.
                if (node != null)
                    node.Path = new List<string>(path.Count > 1 ? path.Take(path.Count - 1) : new string[0]);
                return node;
            }
        }

        public bool WrapNodeText { get; set; }

        public int TreeHeight { get; set; }

        public KendoTreeViewRefreshHandler Refresh { get; set; }

        public override string ValidClientId
        {
            get
            {
                return this._innerControl.ClientID;
            }
        }

        private WebTreeView ParentControl
        {
            // The parent is cast once and cached, so this control must sit directly inside a
            // WebTreeView, as WebTreeView.FillControlCollection arranges.
            get { return this._parentControl ?? (this._parentControl = (WebTreeView)this.Parent); }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override string InitializationJavaScriptFunction
        {
            get { return "kendoTreeView"; }
        }

        protected override Dictionary<string, object> ControlArguments
        {
            get
            {
                var dict = new Dictionary<string, object>();

                // The data source configuration is emitted as raw JavaScript. The read URL is the
                // current form link for the parent's element, so tree requests come back to this
                // page. parameterMap adds ClientID so CheckPostkData can pick out this tree's
                // requests, along with the depth stored by the expand handler and the node id when
                // children are requested.
                dict.Add("dataSource", new JRaw("new kendo.data.HierarchicalDataSource(" + SerializeToJson(new
                {
                    transport = new
                    {
                        read = _addressBuilder.Value.GenerateLink(new FormNavigationData()
                        {
                            ElementId = ParentControl.DataAccess.Element.Id,
                            FormId = ParentControl.Form.FormVersion
                        }),
                        dataType = "jsonp",
                        parameterMap = new JRaw("function(data) { var p = { ClientID: \"" + this.ClientID + "\", Level: $(\"#" + this.ClientID + "\").data(\"level\") || 0 }; if (data && data.id !== undefined && data.id !== null) { p.id = data.id; } return p; }")
                    },
                    schema = new JRaw("function(data) { return data; }")
                }) + ")"));

                // Stores the expanded node's level on the wrapper, so the next read sends it as
                // Level.
                dict.Add("expand", new JRaw("function(e) { e.sender.wrapper.data('level', e.sender.dataItem(e.node).level()); }"));
                // On select, writes the ids of the node's ancestor list items and of the node
                // itself as JSON into the hidden field; SelectedNode reads this after postback.
                dict.Add("select", new JRaw("function(e) { $('#" + this.ValidClientId + "').val(JSON.stringify($(e.node).parentsUntil(e.sender.wrapper, 'li').add(e.node).toArray().map(function(x) { return e.sender.dataItem(x).id; }))); }"));

                return dict;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Runs while the control tree is built, so a tree data request is answered before the
            // rest of the page renders.
            this.CheckPostkData();
        }

        internal void InitializeChildControls(WebControl parentControl)
        {
            parentControl.Controls.Add(this._innerControl);
        }
        private void CheckPostkData()
        {
            var request = HttpContext.Current.Request;

            var clientId = request["ClientID"];
            // Only a request carrying this control's own ClientID is handled here; other requests
            // proceed normally. The response is cleared so the page markup does not precede the
            // JSONP text.
            if (clientId != null && clientId == this.ClientID)
            {
                var response = HttpContext.Current.Response;
                response.Clear();
                response.ClearContent();

                string callback = request["callback"];
                // The callback name is echoed into script, so it must match a dotted identifier
                // such as jQuery123_456 or a.b; otherwise an empty body is sent. A missing or
                // unparsable level becomes 0.
                if (!string.IsNullOrEmpty(callback) && IsValidCallbackName(callback))
                {
                    var currentID = request["id"];
                    int level;
                    Int32.TryParse(request["level"], out level);

                    response.Write(callback);
                    response.Write("(");
                    response.Write(SerializeToJson(this.GetData(currentID, level)));
                    response.Write(");");
                }

                response.Flush();
                // Ending the response stops any further page processing for this request.
                response.End();
            }
        }

        private static bool IsValidCallbackName(string callback)
        {
            return Regex.IsMatch(callback, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$");
        }

        /// <summary>
        /// A null id means a top-level request at level 0. Otherwise the child level is the sent
        /// level plus one, so a sent level of 1 gives 2.
        /// </summary>
        private object GetData(string currentId = null, int level = 0)
        {
            bool source = currentId == null;
            return this.Refresh(source, currentId, source ? 0 : level + 1);
        }
    }
    /// <summary>
    /// Defines a tree like control with multiple levels
    /// </summary>
    [ControlDefinition(typeof(TreeViewDefinition))]
    public class WebTreeView : WebBaseControl, ITreeView, IParentProvider
    {
        /// <summary>
        /// Set in FillControlCollection and then used by the refresh handler, script registration
        /// and ActionListId, so each of these relies on FillControlCollection having run first.
        /// </summary>
        private TreePopulateStrategy m_actualStartegy;

        public override bool EncodeContent
        {
            get { return ObjectBuilder.GetInstance<ISecurityWebConfiguration>().ControlEncodeContent<WebTreeView>(); }
        }

        // ------------------BEGIN ITREEVIEW IMPLEMENTATION
        /// <summary>
        /// Gets or sets a flag whether to wrap node text.
        /// </summary>
        public bool WrapNodeText { get; set; }

        /// <summary>
        /// Gets or sets a collection of tree level definitions
        /// </summary>
        public List<TreeLevelDefinition> TreeLevels { get; set; }

        /// <summary>
        /// Gets or sets the tree view mode - Recurrent or FixedLevel
        /// </summary>
        public TreeViewModes TreeMode { get; set; }

        /// <summary>
        /// Gets or sets the actions mode
        /// Selector - allows to choose value from a list
        /// Menu - allows to call actions from a menu
        /// </summary>
        public ActionsModes ActionsMode { get; set; }

        internal readonly KendoTreeViewControl InnerTree = new KendoTreeViewControl();

        public KendoTreeViewItem SelectedNode { get { return InnerTree.SelectedNode; } }

        public string SelectedId
        {
            get
            {
                if (InnerTree.SelectedNode == null)
                    return null;
                // In Menu mode any selected node counts. Otherwise the node must lie at the last
                // tree level, judged by its ancestor count: with 3 levels, a node with 2 ancestors
                // qualifies. Recurrent mode also accepts deeper nodes, while FixedLevel accepts
                // only that exact depth. A node that does not qualify gives an empty string, not
                // null.
                return (string)(ActionsMode == ActionsModes.Menu ? InnerTree.SelectedNode.Id : this.TreeMode == TreeViewModes.Recurrent ? InnerTree.SelectedNode.Path.Count >= this.TreeLevels.Count - 1 ? InnerTree.SelectedNode.Id : string.Empty : InnerTree.SelectedNode.Path.Count == this.TreeLevels.Count - 1 ? InnerTree.SelectedNode.Id : string.Empty);
            }
        }

        public object[] SelectedRowIndexes
        {
            get
            {
                if (!string.IsNullOrEmpty(this.SelectedId))
                    return new[] { this.SelectedId };
                return new object[] { };
            }
        }
        /// <summary>
        /// List to call from treeview
        /// </summary>
        public RentaRel.VersionServer.VersionId ActionListId
        {
            get { return this.m_actualStartegy.ActionListId; }
        }

        public object ParentId
        {
            get
            {
                // Returns -1 when nothing is selected.
                if (SelectedNode == null)
                    return -1;
                return SelectedNode.Id;
            }
        }
        // ------------------END ITREEVIEW IMPLEMENTATION

        public WebTreeView(TreeViewDefinition a_definition) : base(a_definition)
        {
            this.TreeLevels = a_definition.TreeLevels;
            this.TreeMode = a_definition.TreeMode;
            this.ActionsMode = a_definition.ActionsMode;
            this.WrapNodeText = a_definition.WrapNodeText;
        }
        /// <summary>
        /// Valid client id of tree view based input control
        /// </summary>
        public override string ValidClientId
        {
            get
            {
                return this.InnerTree.ClientID;
            }
        }
        /// <summary>
        /// Method used for filling the control collection of the tree view control
        /// </summary>
        protected override void FillControlCollection()
        {
            // The strategy depends on TreeMode and must be set before InitActions, RegisterScript
            // or the Refresh delegate use it.
            switch (this.TreeMode) 
            {
                case (TreeViewModes.Recurrent):
                    this.m_actualStartegy = new TreeRecurentPopulationStartegy(this, this.Form, this);
                    break;
                case (TreeViewModes.FixedLevel):
                    this.m_actualStartegy = new TreeFixedLevelsStartegy(this, this.Form, this);
                    break;
            }

            this.InnerTree.WrapNodeText = this.WrapNodeText;
            // Refresh is wired before the inner tree is added, because the tree's data request
            // handling calls Refresh.
            this.InnerTree.Refresh += this.TreeViewRefresh;
            this.Controls.Add(this.InnerTree);
            // Adds the hidden selection field to this control, directly after the tree.
            this.InnerTree.InitializeChildControls(this);

            this.Controls.Add(this.m_actualStartegy.InitActions());
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            // The strategy's script is registered before the base pre-render step runs.
            this.m_actualStartegy.RegisterScript();

            base.OnPreRender(a_e);
        }

        /// <summary>
        /// Kendo treeview item refreshing
        /// </summary>
        /// <param name="source">Flag whether a source or a node</param>
        /// <param name="currentId">Current node to refresh</param>
        /// <param name="level">Level of node to refresh</param>
        /// <returns>Collection of KendoTreeViewitems to fill this node</returns>
        private Collection<KendoTreeViewItem> TreeViewRefresh(bool source, string currentId, int level)
        {
            // Top-level loads start from the parent container's element id when it is positive,
            // otherwise from the form element id, formatted with the invariant culture. For
            // example, ParentElementID 0 and element 42 give "42". For child loads, an empty id
            // becomes null.
            return this.m_actualStartegy.RefreshTree(source ? (ParentContainer.ParentElementID > 0 ? ParentContainer.ParentElementID : Form.DataAccess.Element.Id).ToString(CultureInfo.InvariantCulture) : (string.IsNullOrEmpty(currentId)) ? null : currentId, level);
        }

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            // Adds the tree's own settings as deferred values on top of the base record.
            DataRecord record = base.GetCtlTreeRecord(a_referencedPaths);

            FillCtlTree(record, a_referencedPaths, new Dictionary<string, Func<object>>()
            {
                { nameof(this.WrapNodeText), () => this.WrapNodeText },
                { nameof(this.TreeMode), () => this.TreeMode.ToString() },
                { nameof(this.ActionsMode), () => this.ActionsMode.ToString() }
            });

            return record;
        }
    }
}
