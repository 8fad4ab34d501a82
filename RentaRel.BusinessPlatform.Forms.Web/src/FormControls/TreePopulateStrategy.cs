/*
 * Shared base for the tree population strategies. Subclasses choose which level definition to
 * load, and this class turns the rows of that level's list query into Kendo tree nodes. The
 * strategy passes itself to the list query as its filter parent, so the ParentId set before a
 * level is loaded is available to that query. The last configured level supplies the action list,
 * its definition and the preview script.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Web;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Graphics;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Rights.Permissions;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.VersionServer;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls {
	internal abstract class TreePopulateStrategy : IFilterParent {
		protected ITreeView TreeDefinition;
		protected WebMainForm Form;
		protected WebTreeView Control;
		protected ListDefinition Definition;


		abstract internal Collection<KendoTreeViewItem> RefreshTree(string a_parentId, int a_treeLevel);
		abstract internal ActionDataPanel InitActions();

		/// <summary>
		/// List definiton of last tree level nodes
		/// </summary>
		protected ListDefinition ListDefinition {
			get {
				return ListDefinition.LoadFromVersionServerCache(ActionListId);
			}

		}
		internal VersionId ActionListId {
			get {
				// Evaluated against the control on every get, and needs at least one configured
				// level.
				return TreeDefinition.TreeLevels[(TreeDefinition.TreeLevels.Count - 1)].ListId.GetValue(Control);
			}
		}

		public object ParentId {
			get;
			set;
		}

		public object ParentVersionId {
			get {
				// Always reports 0 and discards assignments.
				return 0;
			}
			set {

			}
		}

		protected TreePopulateStrategy(ITreeView a_treeDefinition, WebMainForm a_form, WebTreeView a_control) {
			TreeDefinition = a_treeDefinition;
			Form = a_form;
			Control = a_control;
		}
		internal void RegisterScript() {
			var leveldef = TreeDefinition.TreeLevels[(TreeDefinition.TreeLevels.Count - 1)];
			if (leveldef.IsPreviewSwitchOn) {
				WebAjaxControl.Preview.RegisterScript(Control, leveldef);

				// Doubled braces are literal braces. For a ClientID of tv1 this yields var
				// tv1_Click=function(){...}; with the preview show call given this.id.
				var js = $"var {Control.ClientID}_Click=function(){{{WebAjaxControl.Preview.GetShowFunction(Control, "this.id")}}};";
				Control.Page.AddSimpleJs(Control.ClientID + "_Click", js);
			}
		}
		/// <summary>
		///  gets data for one level of tree
		/// </summary>
		/// <param name="a_treeLevelDefinition">definition of tree level</param>
		/// <param name="a_definition">definition of list used to display tree level</param>
		/// <returns></returns>
		protected Collection<KendoTreeViewItem> MakeSingleLevel(TreeLevelDefinition a_treeLevelDefinition, int a_treeLevel, out ListDefinition a_definition) {
			Collection<KendoTreeViewItem> result = new Collection<KendoTreeViewItem>();
			ListDefinition definition;
			// The query fills definition and receives this strategy, so it runs with the current
			// ParentId. With no rows the collection is empty, but definition is still returned.
			foreach (DataRow row in a_treeLevelDefinition.ListId.GetValue(Control).ExecuteListQuery(out definition, this, Form).Rows) {
				result.Add(TreeViewControlItem(row, a_treeLevelDefinition, definition, a_treeLevel));
			}
			a_definition = definition;
			return result;
		}
		/// <summary>
		/// Builds tree node for a single data row
		/// </summary>
		/// <param name="a_row">data row of the node</param>
		/// <param name="a_definition">definition of list used to display tree level</param>
		protected virtual KendoTreeViewItem TreeViewControlItem(DataRow a_row, TreeLevelDefinition a_treeLevelDefinition, ListDefinition a_definition, int a_treeLevel) {
			var prop = a_definition.DataLoaderDefinition.LoaderInstance.PrimaryKey;
			var id = a_row[prop].ToString();
			// Row data is stored on the control's configuration before NodeText, HasChildren and
			// NodeStyle are evaluated against Control, so those values are read while this row is
			// the current one.
			Control.Configuration.SetData("ListDefinition", a_definition);
			Control.Configuration.SetData("SelectedId", id);
			Control.Configuration.SetData("SelectedRow", a_row);

			// Nodes count as expandable unless the level says otherwise. Text is HTML-encoded only
			// when the control's EncodeContent is set.
			KendoTreeViewItem item = new KendoTreeViewItem {
				HasChildren = a_treeLevelDefinition.HasChildren.GetValueOrDefault(Control, true),
				Id = id,
				Text = Control.EncodeContent ? HttpUtility.HtmlEncode(a_treeLevelDefinition.NodeText.GetValue(Control)) : a_treeLevelDefinition.NodeText.GetValue(Control),
			};

			// Classes are left unset when the level has no style or an empty one.
			if (a_treeLevelDefinition.NodeStyle != null && !a_treeLevelDefinition.NodeStyle.IsNullOrEmpty()) {
				item.Classes = a_treeLevelDefinition.NodeStyle.GetValue(Control);
			}
			return item;
		}
	}
}
