/*
 * Renders a script element of type text/x-kendo-template whose body can hold a title span and an
 * action panel. OnInit adds two placeholders, which fixes the output order: title first, then
 * panel. Render fills the title placeholder from Title evaluated against the list, then adjusts
 * the panel's buttons before rendering the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Lists.Web.CustomControls
{
	public class KendoTemplateControl : WebControl
	{
		public ActionDataPanel ActionDataPanel
		{
			// Returns the first ActionDataPanel in its placeholder, or null when none was
			// assigned.
			get => _actionDataPanelPlaceHolder.Controls.OfType<ActionDataPanel>().FirstOrDefault();
			internal set
			{
				// Clearing first means the placeholder holds at most one panel, so the getter
				// always sees the latest one assigned.
				_actionDataPanelPlaceHolder.Controls.Clear();
				_actionDataPanelPlaceHolder.Controls.Add(value);
			}
		}

		public DynamicValue<string> Title { get; internal set; }

		private readonly List _list;
		private readonly PlaceHolder _titlePlaceHolder = new PlaceHolder();
		private readonly PlaceHolder _actionDataPanelPlaceHolder = new PlaceHolder();

		/// <summary>
		/// Passing HtmlTextWriterTag.Script makes the control's outer tag a script element.
		/// </summary>
		public KendoTemplateControl(List list) : base(HtmlTextWriterTag.Script)
		{
			_list = list;
			Attributes["type"] = "text/x-kendo-template";
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// The order of these two adds decides the output order: the title comes before the
			// panel.
			Controls.Add(_titlePlaceHolder);
			Controls.Add(_actionDataPanelPlaceHolder);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			if (!DynamicValue.IsNullOrEmptyOrDefault(Title))
			{
				_titlePlaceHolder.Controls.Add(new WebControl(HtmlTextWriterTag.Span)
				{
					Controls = { new LiteralControl(Title.GetValue(_list)) },
					CssClass = "TitleToolBar"
				});
			}

			if (ActionDataPanel != null)
			{
				ActionDataPanel.RenderContentOnly = false;
				// Buttons may be null; the null-conditional skips it. Only buttons that have a
				// confirmation dialog are changed.
				ActionDataPanel.Buttons?.Where(btn => btn.ConfirmationDialog != null).ForEach(btn => btn.ConfirmationDialog.RenderOnDomReady = true);
				// A null Buttons gives a null count, and null > 0 is false, so the init script is
				// registered only when the panel has at least one button.
				if (ActionDataPanel.Buttons?.Count > 0)
				{
					JsArgumentsHelper.AddDomReady(Page, "ArchITect.Breadcrumbs.init();");
				}
			}

			base.Render(writer);
		}
	}
}
