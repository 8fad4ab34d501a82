/*
 * Fills a tree of unbounded depth by reusing the deepest configured level for every deeper
 * request. RefreshTree needs at least one level, stores the parent id and loads rows through the
 * base MakeSingleLevel. Whether a node can expand comes from each level's own HasChildren. Action
 * clicks go to the form container with the panel's original sender.
 */
using System;
using System.Collections.ObjectModel;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.Framework;
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls {
	class TreeRecurentPopulationStartegy : TreePopulateStrategy {



		#region Public Methods

		public TreeRecurentPopulationStartegy(ITreeView a_treeDefinition, WebMainForm a_form, WebTreeView a_control)
			: base(a_treeDefinition, a_form, a_control) {

		}
		internal override Collection<KendoTreeViewItem> RefreshTree(string a_parentId, int a_treeLevel) {
			ParentId = a_parentId;
			if (TreeDefinition.TreeLevels.Count < 1) {
				throw new Exception(FormsWeb.BrakWystarczajacejIlosciNodow); ;
			}

			// The level index is clamped, but the real depth is passed on. With 2 levels, a
			// request for level 5 uses the definition of level 1.
			return MakeSingleLevel(TreeDefinition.TreeLevels[Math.Min(a_treeLevel, TreeDefinition.TreeLevels.Count - 1)], a_treeLevel, out Definition);
		}


		internal override ActionDataPanel InitActions() {
			var _rights = ObjectBuilder.GetInstance<IFormRights>();
			var panel = new ActionDataPanel(ListDefinition.ActionPanel, Control.ControlDisplayMode, _rights.CurrentUserRights(), Control.Configuration, false, Control);
			panel.ActionClicked += PanelActionClicked;
			return panel;
		}
		private void PanelActionClicked(object a_sender, ActionDataEventArgs a_e) {
			a_e.CallingControl = Control;
			Control.Form.FormContainer.OnListDynamicHandler(a_sender, a_e);
		}
		#endregion






	}
}
