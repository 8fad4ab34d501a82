/*
 * Fills a tree whose depth equals the number of configured levels, and each level queries its own
 * list. RefreshTree stores the parent id and loads the requested level through the base
 * MakeSingleLevel. The node override marks only levels above the last as expandable. Action clicks
 * from the panel go to the form container with the tree control as sender.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.Framework;
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls {
	class TreeFixedLevelsStartegy : TreePopulateStrategy {

		public TreeFixedLevelsStartegy(ITreeView a_treeDefinition, WebMainForm a_form, WebTreeView a_control)
			: base(a_treeDefinition, a_form, a_control) {

		}

		internal override Collection<KendoTreeViewItem> RefreshTree(string a_parentId, int a_treeLevel) {
			ParentId = a_parentId;
			// Only a request more than one past the last level throws. With 3 levels, level 4
			// throws, while level 3 gets the empty collection below.
			if (TreeDefinition.TreeLevels.Count < a_treeLevel) {
				throw new Exception(FormsWeb.BrakWystarczajacejIlosciNodow);
			}
			if (a_treeLevel >= TreeDefinition.TreeLevels.Count) {
				return new Collection<KendoTreeViewItem>();
			}

			return MakeSingleLevel(TreeDefinition.TreeLevels[a_treeLevel], a_treeLevel, out Definition);
		}
		internal override ActionDataPanel InitActions() {
			var _rights = ObjectBuilder.GetInstance<IFormRights>();
			var panel = new ActionDataPanel(ListDefinition.ActionPanel, Control.ControlDisplayMode, _rights.CurrentUserRights(), Control.Configuration, false,Control);
			panel.ActionClicked += PanelActionClicked;
			return panel;
		}
		protected override KendoTreeViewItem TreeViewControlItem(DataRow a_row, TreeLevelDefinition a_treeLevelDefinition, ListDefinition a_definition, int a_treeLevel) {
			var item = base.TreeViewControlItem(a_row, a_treeLevelDefinition, a_definition, a_treeLevel);
			// Replaces the per-level HasChildren set by the base. With 3 levels, levels 0 and 1
			// expand, and level 2 does not because 2 > 2 is false.
			item.HasChildren = (TreeDefinition.TreeLevels.Count - 1) > a_treeLevel;

			return item;
		}


		private void PanelActionClicked(object a_sender, ActionDataEventArgs a_e) {
			a_e.CallingControl = Control;
			Control.Form.FormContainer.OnListDynamicHandler(Control, a_e);
		}
	}
}
