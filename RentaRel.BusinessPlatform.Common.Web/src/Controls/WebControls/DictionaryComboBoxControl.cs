/*
 * A composite web control that shows dictionary items in a drop-down by wrapping an inner
 * DropDownControl. It forwards text, tooltip, enabled state and selection to that inner control.
 * Setting DictComboBoxDisplayMode builds a new inner control, and the constructor does this, so
 * InnerControl exists before any other member uses it. On every render, BindData loads the
 * dictionary structure through DictionaryProvider and finds the configured collection. It then
 * takes that collection's elements, categories or views and hands them to the inner control.
 * Selection is kept as name/Guid pairs from Values, and ValueSelected is read back by matching the
 * inner control's selected Guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.Framework;
using RentaRel.Framework.Dictionaries;
using RentaRel.Framework.Dictionaries.Enums;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls
{
	public class DictionaryComboBoxControl : WebControl, IDictionaryControl, ITextControl, INamingContainer
	{
		/// <summary>
		/// Holds the last pair set or read; every read of ValueSelected overwrites it with a fresh
		/// lookup.
		/// </summary>
		private KeyValuePair<string, Guid> _valueSelected;
		private DictionaryComboBoxDisplayMode _dictComboBoxDisplayMode;

		/// <summary>
		/// Disabling also makes the inner control read-only, and enabling clears read-only, so both
		/// flags always move together.
		/// </summary>
		public override bool Enabled { get
		{
			return base.Enabled;
		}
		set
		{
			base.Enabled = value;
			this.InnerControl.Enabled = value;
			this.InnerControl.ReadOnly = !value;
		}}

		/// <summary>
		/// Replaced whenever DictComboBoxDisplayMode is set, so Text or Description set on the
		/// earlier inner control stay on that removed instance.
		/// </summary>
		public DropDownControl InnerControl { get; private set; }
		public string SelectedValue { get { return Text; } set { Text = value; } }
		public string Text
		{
			get { return InnerControl.Text; }
			set { InnerControl.Text = value; }
		}
		public Guid DictionaryStructure { get; set; }


		public string ControlId { get { return ClientID; } }

		public string Description
		{
			get { return InnerControl.ToolTip; }
			// A null or empty description is ignored, so an existing tooltip stays.
			set { if (!string.IsNullOrEmpty(value)) InnerControl.ToolTip = value; }
		}

		public KeyValuePair<string, Guid> ValueSelected
		{
			get
			{
				// Recomputed from the inner control on each read instead of returning the stored
				// field.
				_valueSelected = GetSelectedValue();
				return _valueSelected;
			}
			set
			{
				// KeyValuePair equality compares both name and Guid, so a pair with the right Guid
				// but another name is ignored.
				if (!this.Values.Contains(value))
					return;

				_valueSelected = value;
				// A pair whose Guid is Guid.Empty is stored but not pushed to the inner control,
				// which keeps its current selection.
				if (value.Value != Guid.Empty)
				{

					InnerControl.SelectedValue = value.Value;
				}
			}
		}
		public List<KeyValuePair<string, Guid>> Values { get; set; }

		public void SelectValue(Guid value)
		{
			// Every matching item is assigned in turn, so if several items share the Guid the last
			// one wins.
			Values.ForEach(item => { if (item.Value == value) ValueSelected = item; });
		}

		public string CSSStyle { get; set; }
		public string CssReadOnly { get; set; }

		public Guid SelectedView { get; set; }
		public SortType SortType { get; set; }
		public string AdditionalLackText { get; set; }
		public bool AdditionalLackData { get; set; }
		public string DisplayAttributes { get; set; }
		public bool CollapsedCollections { get; set; }
		public DictionaryObjectDisplayParam DicObjectDisplayParam { get; set; }
		public int ListNoScrollHeight { get; set; }
		public System.Collections.IEnumerator DicObjectCollectionEnumerator
		{
			get;
			private set;
		}

		public DictionaryCollectionDisplayMode DictCollectionDisplayMode { get; set; }
		public DictionaryControlObjectType DictComboBoxDisplayedObjectType { get; set; }
		public DictionaryControlObjectType DictComboBoxSelectableObjectType { get; set; }
		public bool ListEnableSearch { get; set; }
		public Guid DictionaryCollection { get; set; }
		public string InvalidItemMessage { get; set; }
		public DictionaryComboBoxDisplayMode DictComboBoxDisplayMode
		{
			get
			{
				return _dictComboBoxDisplayMode;
			}
			set
			{
				_dictComboBoxDisplayMode = value;
				// The old inner control is removed first so the control keeps only one drop-down
				// child.
				if (InnerControl != null && Controls.Contains(InnerControl))
					Controls.Remove(InnerControl);

				// Only DropDown mode gives a list; every other mode gives a tree.
				DropDownControl newControl = value == DictionaryComboBoxDisplayMode.DropDown
					? new ListDropDownControl(this)
					: new TreeDropDownControl(this) as DropDownControl;
				InnerControl = newControl;
				this.Controls.Add(InnerControl);
			}
		}

		public EventHandler OnListFilling { get; set; }

		protected override void OnPreRender(EventArgs e)
		{
			// Applied at PreRender, so ListEnableSearch set at any point before then still takes
			// effect.
			InnerControl.Searchable = ListEnableSearch;
			base.OnPreRender(e);
		}

		public DictionaryComboBoxControl()
		{
			AdditionalLackText = string.Empty;
			AdditionalLackData = false;
			DictionaryStructure = Guid.Empty;
			DictionaryCollection = Guid.Empty;
			DisplayAttributes = string.Empty;
			DicObjectDisplayParam = DictionaryObjectDisplayParam.Name;
			// This assignment creates and adds the initial ListDropDownControl.
			DictComboBoxDisplayMode = DictionaryComboBoxDisplayMode.DropDown;
			DictCollectionDisplayMode = DictionaryCollectionDisplayMode.ShowElements;
			DictComboBoxDisplayedObjectType = DictionaryControlObjectType.DictionaryObject;
			DictComboBoxSelectableObjectType = DictionaryControlObjectType.DictionaryObject;
			SelectedView = Guid.Empty;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Binding happens on each render, so the structure is reloaded every time the control
			// is drawn.
			BindData();
			if (AdditionalLackData)
				InnerControl.SetBlankValueText(AdditionalLackText);

			base.Render(writer);
		}

		/// <summary>
		/// Empty begin and end tags mean no wrapper element is written; only the child drop-down
		/// appears in the HTML.
		/// </summary>
		public override void RenderBeginTag(HtmlTextWriter writer) { }
		public override void RenderEndTag(HtmlTextWriter writer) { }

		private KeyValuePair<string, Guid> GetSelectedValue()
		{
			// The default pair, with a null name and Guid.Empty, is returned when nothing is
			// selected or no item in Values matches.
			var selectedValue = new KeyValuePair<string, Guid>();

			if (InnerControl.SelectedValue != Guid.Empty)
			{
				foreach (KeyValuePair<string, Guid> item in Values.Where(item =>
					item.Value == InnerControl.SelectedValue))
				{
					return item;
				}
			}
			return selectedValue;
		}

		private void BindData()
		{
			IDictionaryStructure dictStructure = ObjectBuilder.GetInstance<DictionaryProvider>()
				.GetLoader()
				.LoadStructure(this.DictionaryStructure);
			IDictionaryCollection dictCollection = dictStructure.FindCollection(DictionaryCollection);

			// Reset first so an object type not handled below leaves the enumerator null, and that
			// null is what the inner control receives.
			DicObjectCollectionEnumerator = null;
			// True only for ShowElements; the same flag is passed to whichever Get method is
			// chosen below.
			var displayCollections = DictCollectionDisplayMode == DictionaryCollectionDisplayMode.ShowElements;

			switch (DictComboBoxDisplayedObjectType)
			{
				case DictionaryControlObjectType.DictionaryObject:
					DicObjectCollectionEnumerator = dictCollection.GetElements(displayCollections);
					break;
				case DictionaryControlObjectType.Category:
					DicObjectCollectionEnumerator = dictCollection.GetCategories(displayCollections);
					break;
				case DictionaryControlObjectType.View:
					DicObjectCollectionEnumerator = dictCollection.GetViews(displayCollections);
					break;
			}

			// The inner control receives the whole structure, the collection's Id, the chosen
			// enumerator and SelectedView.
			InnerControl.BindData(dictStructure, dictCollection.Id, this.DicObjectCollectionEnumerator, SelectedView);
		}
	}
}
