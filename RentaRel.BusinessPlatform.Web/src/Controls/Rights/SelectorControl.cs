/*
 * A two-list picker splits the fixed item array given to the constructor between an available left
 * list and a chosen right list, and the user moves items between them entirely in the browser
 * through registered script functions. Both lists have view state off. OnPreRender writes hidden
 * fields with the lists' current values joined by "|", a changes flag and an empty SelectedItems
 * slot. Clicking save runs getSelectedItems to copy the right list into that slot before the form
 * posts; LoadPostData then rebuilds both lists from it through SelectedItems, and the button's
 * ServerClick raises SelectionChanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Resources;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using System.Collections.Specialized;
using RentaRel.BusinessPlatform.Application.Contracts;

namespace RentaRel.BusinessPlatform.Web.Controls.Rights
{
	[ToolboxData("<{0}:SelectorControl runat=\"server\"></{0}:SelectorControl>")]
	public class SelectorControl : VbpBaseWebControl, IPostBackDataHandler
	{
		#region PUBLIC

		#region member

		/// <summary>
		/// Used both in the hidden fields and inside the generated scripts, so an item containing
		/// "|" would be read back as two values.
		/// </summary>
		private const string Sm_itemSpliter = "|";

		#endregion

		#region methods

		public SelectorControl(string[] items)
		{
			m_items = items;

			// A submit button, so a click first runs getSelectedItems from its onclick and then
			// posts the form, raising ServerClick. It starts disabled on every request and is
			// enabled only by the moveItem and moveAll scripts after an actual move.
			m_saveButton = new HtmlInputButton("submit");

			m_saveButton.ID = "bs";
			m_saveButton.EnableViewState = false;
			m_saveButton.Attributes["class"] = string.Format("{0} k-button-solid-primary", StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.DialogButton));
			m_saveButton.Disabled = true;
			
			m_cancelButton = new HtmlInputButton();

			m_cancelButton.ID = "bc";
			m_cancelButton.EnableViewState = false;
			m_cancelButton.Attributes["class"] = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.DialogButton);
			
			m_leftList = new System.Web.UI.WebControls.ListBox();

			m_leftList.ID = "ll";
			m_leftList.EnableViewState = false;
			m_leftList.CssClass = "rights-list";
			m_leftList.SelectionMode = System.Web.UI.WebControls.ListSelectionMode.Multiple;
			
			m_addAllButton = new HtmlInputButton();

			m_addAllButton.ID = "baa";
			m_addAllButton.EnableViewState = false;
			m_addAllButton.Attributes["class"] = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.DialogButton);
			m_addAllButton.Value = ">>";
			m_addAllButton.Style[HtmlTextWriterStyle.Width] = "2rem";

			m_addButton = new HtmlInputButton();

			m_addButton.ID = "ba";
			m_addButton.EnableViewState = false;
			m_addButton.Attributes["class"] = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.DialogButton);
			m_addButton.Value = ">";
			m_addButton.Style[HtmlTextWriterStyle.Width] = "2rem";

			m_removeButton = new HtmlInputButton();

			m_removeButton.ID = "br";
			m_removeButton.EnableViewState = false;
			m_removeButton.Attributes["class"] = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.DialogButton);
			m_removeButton.Value = "<";
			m_removeButton.Style[HtmlTextWriterStyle.Width] = "2rem";

			m_removeAllButton = new HtmlInputButton();

			m_removeAllButton.ID = "brr";
			m_removeAllButton.EnableViewState = false;
			m_removeAllButton.Attributes["class"] = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.DialogButton);
			m_removeAllButton.Value = "<<";
			m_removeAllButton.Style[HtmlTextWriterStyle.Width] = "2rem";

			m_rightList = new System.Web.UI.WebControls.ListBox();

			m_rightList.ID = "lr";
			m_rightList.EnableViewState = false;
			m_rightList.CssClass = "rights-list";
			m_rightList.SelectionMode = System.Web.UI.WebControls.ListSelectionMode.Multiple;
		}

		private void m_saveButton_ServerClick(object sender, EventArgs e)
		{
			OnSelectionChanged(EventArgs.Empty);
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			HtmlTable table = new HtmlTable();

			table.Attributes["width"] = "100%";
			table.Attributes["border"] = "0";
			table.Attributes["cellspacing"] ="0";
			table.Attributes["cellpadding"] = "0";
			table.Attributes["class"] = "CSS_Control";

			HtmlTableRow row = new HtmlTableRow();

			HtmlTableCell cell = new HtmlTableCell();

			cell.Attributes["class"] = "CSS_Label";
			cell.Width = "46%";
			cell.InnerText = RentaRel.BusinessPlatform.Application.Contracts.Localization.Available;

			row.Cells.Add(cell);

			cell = new HtmlTableCell();

			cell.InnerHtml = "&nbsp;";
			cell.Width = "8%";

			row.Cells.Add(cell);

			cell = new HtmlTableCell();

			cell.Attributes["class"] = "CSS_Label";
			cell.Width = "46%";
			cell.InnerText = RentaRel.BusinessPlatform.Application.Contracts.Localization.Chosen;

			row.Cells.Add(cell);

			table.Rows.Add(row);

			row = new HtmlTableRow();

			cell = new HtmlTableCell();

			// The lists are filled from m_items only while both are empty, so lists already
			// partitioned through SelectedItems (for instance in LoadPostData) are not
			// overwritten.
			if (m_leftList.Items.Count == 0 && m_rightList.Items.Count == 0)
			{
				foreach (string item in m_items)
				{
					m_leftList.Items.Add(item);
				}
			}

			cell.Controls.Add(m_leftList);

			row.Cells.Add(cell);

			cell = new HtmlTableCell();

			cell.Align = "center";
			cell.VAlign = "top";
			System.Web.UI.WebControls.Panel panel = new System.Web.UI.WebControls.Panel();
			panel.Style[HtmlTextWriterStyle.PaddingBottom] = "5px";
			panel.Controls.Add(m_addAllButton);
			cell.Controls.Add(panel);
			panel = new System.Web.UI.WebControls.Panel();
			panel.Style[HtmlTextWriterStyle.PaddingBottom] = "5px";
			panel.Controls.Add(m_addButton);
			cell.Controls.Add(panel);
			panel = new System.Web.UI.WebControls.Panel();
			panel.Style[HtmlTextWriterStyle.PaddingBottom] = "5px";
			panel.Controls.Add(m_removeButton);
			cell.Controls.Add(panel);
			panel = new System.Web.UI.WebControls.Panel();
			panel.Style[HtmlTextWriterStyle.PaddingBottom] = "5px";
			panel.Controls.Add(m_removeAllButton);
			cell.Controls.Add(panel);
			
			row.Cells.Add(cell);

			cell = new HtmlTableCell();

			cell.Controls.Add(m_rightList);

			row.Cells.Add(cell);

			table.Rows.Add(row);

			row = new HtmlTableRow();

			cell = new HtmlTableCell();

			cell.ColSpan = 3;
			cell.Attributes.Add("class", "ActionPanel");  
			cell.Controls.Add(m_saveButton);
			cell.Controls.Add(m_cancelButton);

			row.Cells.Add(cell);

			table.Rows.Add(row);

			Controls.Add(table);

			// The scripts find child elements as control + '_' + child ID, so they assume each
			// child's client ID is this ClientID, an underscore and the child's ID.
			m_addButton.Attributes["onclick"] = string.Format("moveItem('{0}', '{1}', '{2}');", ClientID, m_leftList.ClientID, m_rightList.ClientID);
			m_removeButton.Attributes["onclick"] = string.Format("moveItem('{0}', '{1}', '{2}');", ClientID, m_rightList.ClientID, m_leftList.ClientID);
			m_addAllButton.Attributes["onclick"] = string.Format("moveAll('{0}', '{1}', '{2}');", ClientID, m_leftList.ClientID, m_rightList.ClientID);
			m_removeAllButton.Attributes["onclick"] = string.Format("moveAll('{0}', '{1}', '{2}');", ClientID, m_rightList.ClientID, m_leftList.ClientID);
			m_saveButton.Attributes["onclick"] = string.Format("getSelectedItems('{0}');", ClientID);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// This makes LoadPostData run on every postback, although the control renders no field
			// under its own UniqueID.
			Page.RegisterRequiresPostBack(this);

			m_saveButton.ServerClick += m_saveButton_ServerClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			m_saveButton.Value = RentaRel.BusinessPlatform.Application.Contracts.Localization.Choose;
			m_cancelButton.Value = RentaRel.BusinessPlatform.Application.Contracts.Localization.Cancel;
			
			// LeftItems and RightItems capture the lists as rendered so revertChanges can restore
			// them. For example, a left list of A and B with C on the right gives "A|B" and "C".
			Page.ClientScript.RegisterHiddenField(string.Format("{0}_ChangesExists", ClientID), "false");
			Page.ClientScript.RegisterHiddenField(string.Format("{0}_SelectedItems", ClientID), string.Empty);
			Page.ClientScript.RegisterHiddenField(string.Format("{0}_LeftItems", ClientID), string.Join(Sm_itemSpliter, m_leftList.Items.Cast<System.Web.UI.WebControls.ListItem>().Select(i => i.Value).ToArray()));
			Page.ClientScript.RegisterHiddenField(string.Format("{0}_RightItems", ClientID), string.Join(Sm_itemSpliter, m_rightList.Items.Cast<System.Web.UI.WebControls.ListItem>().Select(i => i.Value).ToArray()));

			// Script blocks are keyed by the control type, so several instances on a page share
			// one copy and pass their own ClientID as the first argument. moveItem moves the
			// currently selected option on each pass until none is selected, so all selected
			// options move in their original order. Each move sets the changes flag and enables
			// save.
			if (!(Page.ClientScript.IsClientScriptBlockRegistered(GetType(), "MoveItem")))
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("function moveItem(control, src, trg) {");
				sb.Append(" var s = document.getElementById(src);");
				sb.Append(" var t = document.getElementById(trg);");
				sb.Append(" if ((s != null) && (t != null)) {");
				sb.Append(" while ( s.options.selectedIndex >= 0 ) {");
				sb.Append(" var newOption = new Option();");
				sb.Append(" newOption.text = s.options[s.options.selectedIndex].text;");
				sb.Append(" newOption.value = s.options[s.options.selectedIndex].value;");
				sb.Append(" t.options[t.length] = newOption;");
				sb.Append(" s.remove(s.options.selectedIndex);");
				sb.Append(" var c = document.getElementById(control + '_ChangesExists');");
				sb.Append(" if (c) { c.value = 'true'; }");
				sb.AppendFormat(" var b = document.getElementById(control + '_{0}');", m_saveButton.ID);
				sb.Append(" if (b) { b.disabled = false; }");
				sb.Append(" }");
				sb.Append(" }");
				sb.Append(" }");

				Page.ClientScript.RegisterClientScriptBlock(GetType(), "moveItem", sb.ToString(), true);
			}

			// moveAll keeps moving option 0 to the end of the target until the source is empty;
			// with an empty source nothing happens, and save stays disabled.
			if (!(Page.ClientScript.IsClientScriptBlockRegistered(GetType(), "moveAll")))
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("function moveAll(control, src, trg) {");
				sb.Append(" var s = document.getElementById(src);");
				sb.Append(" var t = document.getElementById(trg);");
				sb.Append(" if ((s != null) && (t != null)) {");
				sb.Append(" while ( s.options.length > 0 ) {");
				sb.Append(" var newOption = new Option();");
				sb.Append(" newOption.text = s.options[0].text;");
				sb.Append(" newOption.value = s.options[0].value;");
				sb.Append(" t.options[t.length] = newOption;");
				sb.Append(" s.remove(0);");
				sb.Append(" var c = document.getElementById(control + '_ChangesExists');");
				sb.Append(" if (c) { c.value = 'true'; }");
				sb.AppendFormat(" var b = document.getElementById(control + '_{0}');", m_saveButton.ID);
				sb.Append(" if (b) { b.disabled = false; }");
				sb.Append(" }");
				sb.Append(" }");
				sb.Append(" }");

				Page.ClientScript.RegisterClientScriptBlock(GetType(), "moveAll", sb.ToString(), true);
			}

			if (!(Page.ClientScript.IsClientScriptBlockRegistered(GetType(), "changesExists")))
			{
				StringBuilder sb = new StringBuilder();

				// This returns true only when the hidden flag holds the string 'true'.
				sb.Append("function changesExists(control) {");
				sb.Append(" var c = document.getElementById(control + '_ChangesExists');");
				sb.Append(" if (c && c.value == 'true') { return true; } return false;");
				sb.Append(" }");

				Page.ClientScript.RegisterClientScriptBlock(GetType(), "changesExists", sb.ToString(), true);
			}

			if (!(Page.ClientScript.IsClientScriptBlockRegistered(GetType(), "getSelectedItems")))
			{
				StringBuilder sb = new StringBuilder();

				// A separator follows every value, so A and C give "A|C|" and an empty right list
				// gives "". LoadPostData splits this, and the trailing empty piece matches no item
				// unless an item is itself empty.
				sb.Append("function getSelectedItems(control) {");
				sb.AppendFormat(" var lb = document.getElementById(control + '_{0}');", m_rightList.ID);
				sb.Append(" if (lb) {");
				sb.Append(" var items = '';");
				sb.Append(" for (i = 0; i < lb.options.length; i++) {");
				sb.AppendFormat(" items += lb.options[i].value + '{0}';", Sm_itemSpliter);
				sb.Append(" }");
				sb.Append(" var data = document.getElementById(control + '_SelectedItems');");
				sb.Append(" if (data) {");
				sb.Append(" data.value = items;");
				sb.Append(" }");
				sb.Append(" }");
				sb.Append(" }");

				Page.ClientScript.RegisterClientScriptBlock(GetType(), "getSelectedItems", sb.ToString(), true);
			}

			if (!(Page.ClientScript.IsClientScriptBlockRegistered(GetType(), "revertChanges")))
			{
				StringBuilder sb = new StringBuilder();

				// Both lists are emptied and refilled from the LeftItems and RightItems fields.
				// Empty pieces are skipped because an empty field splits into a single "". The
				// flag is then reset and save is disabled again.
				sb.Append("function revertChanges(control) {");
				sb.AppendFormat(" var lbl = document.getElementById(control + '_{0}');", m_leftList.ID);
				sb.AppendFormat(" var lbr = document.getElementById(control + '_{0}');", m_rightList.ID);
				sb.AppendFormat(" var b = document.getElementById(control + '_{0}');", m_saveButton.ID);
				sb.Append(" var il = document.getElementById(control + '_LeftItems');");
				sb.Append(" var ir = document.getElementById(control + '_RightItems');");
				sb.Append(" var c = document.getElementById(control + '_ChangesExists');");
				sb.Append(" if (lbl && lbr && il && ir && c && b) {");
				sb.Append(" lbl.selectedIndex = -1;");
				sb.Append(" lbl.options.length = 0;");
				sb.AppendFormat(" var items = il.value.split('{0}');", Sm_itemSpliter);
				sb.Append(" for (i = 0; i < items.length; i++) {");
				sb.Append(" if (items[i] == '') { continue; }");
				sb.Append(" var newOption = new Option();");
				sb.Append(" newOption.text = items[i];");
				sb.Append(" newOption.value = items[i];");
				sb.Append(" lbl.options[lbl.length] = newOption;");
				sb.Append(" }");
				sb.Append(" lbr.selectedIndex = -1;");
				sb.Append(" lbr.options.length = 0;");
				sb.AppendFormat(" items = ir.value.split('{0}');", Sm_itemSpliter);
				sb.Append(" for (i = 0; i < items.length; i++) {");
				sb.Append(" if (items[i] == '') { continue; }");
				sb.Append(" var newOption = new Option();");
				sb.Append(" newOption.text = items[i];");
				sb.Append(" newOption.value = items[i];");
				sb.Append(" lbr.options[lbr.length] = newOption;");
				sb.Append(" }");
				sb.Append(" c.value = false;");
				sb.Append(" b.disabled = true;");
				sb.Append(" }");
				sb.Append(" }");

				Page.ClientScript.RegisterClientScriptBlock(GetType(), "revertChanges", sb.ToString(), true);
			}
		}

		protected virtual void OnSelectionChanged(EventArgs e)
		{
			EventHandler handler = SelectionChanged;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion

		#region properties

		/// <summary>
		/// This yields a script expression for the host page, e.g. "changesExists('ctl1')" when
		/// ClientID is ctl1.
		/// </summary>
		public string ChangesExistsFunction
		{
			get { return string.Format("changesExists('{0}')", ClientID); }
		}

		public event EventHandler SelectionChanged;

		/// <summary>
		/// The cancel button is a plain input button that does not post, so whatever it does comes
		/// entirely from this onclick script.
		/// </summary>
		public string OnCancelClick
		{
			get { return m_cancelButton.Attributes["onclick"]; }
			set { m_cancelButton.Attributes["onclick"] = value; }
		}

		/// <summary>
		/// The getter reads the right list's current values. The setter repartitions m_items in
		/// constructor order and ignores values not in m_items; e.g. items A, B, C with value C, X
		/// leave A and B on the left and C on the right.
		/// </summary>
		public string[] SelectedItems
		{
			get
			{
				return m_rightList.Items.Cast<System.Web.UI.WebControls.ListItem>().Select(i => i.Value).ToArray();
			}
			set
			{
				m_leftList.Items.Clear();
				m_rightList.Items.Clear();

				foreach (string item in m_items)
				{
					if (value.Contains(item))
					{
						m_rightList.Items.Add(item);
					}
					else
					{
						m_leftList.Items.Add(item);
					}
				}
			}
		}

		#endregion

		#endregion

		#region PRIVATE

		#region members

		private HtmlInputButton m_addAllButton;
		private HtmlInputButton m_addButton;
		private HtmlInputButton m_cancelButton;
		/// <summary>
		/// The complete set of items. Server-side, both lists only ever hold entries from it,
		/// because SelectedItems filters incoming values against it.
		/// </summary>
		private readonly string[] m_items;
		private System.Web.UI.WebControls.ListBox m_leftList;
		private HtmlInputButton m_removeAllButton;
		private HtmlInputButton m_removeButton;
		private System.Web.UI.WebControls.ListBox m_rightList;
		private HtmlInputButton m_saveButton;

		#endregion

		#region methods

		/// <summary>
		/// On postbacks where save was not clicked, the SelectedItems field still holds its empty
		/// initial value, so the lists fall back to every item on the left. The return compares the
		/// posted RightItems value with data; e.g. data "" with an originally empty right list
		/// returns false.
		/// </summary>
		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string data = postCollection[string.Format("{0}_SelectedItems", ClientID)];

			if (string.IsNullOrEmpty(data))
			{
				SelectedItems = new string[] { };

				return (postCollection[string.Format("{0}_RightItems", ClientID)] != data);
			}

			// The split keeps empty pieces, including the trailing one written by
			// getSelectedItems.
			SelectedItems = data.Split(new string[] { Sm_itemSpliter }, StringSplitOptions.None);

			return true;
		}

		/// <summary>
		/// Nothing is raised here; SelectionChanged is raised from the save button's ServerClick
		/// instead, so the value LoadPostData returns has no further effect.
		/// </summary>
		public void RaisePostDataChangedEvent()
		{
		}

		#endregion

		#endregion
	}
}
