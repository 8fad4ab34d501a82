/*
 * Web control that registers small client scripts on the page during pre-render, one for each
 * enabled switch, and renders only its contents with no wrapping tag. VBPSecurityControl fixes two
 * switches and ignores their setters: the context menu is never blocked, and history blocking is
 * on only for an IVbpBasePage outside design mode.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Web.Controls.Security
{
	[ToolboxData("<{0}:SecurityControl runat=server></{0}:SecurityControl>")]
	public class SecurityControl : BaseWebControl
	{

		public virtual bool AvoidDoubleClick { get; set; }
		public virtual bool AvoidSessionDuplicate { get; set; }
		public virtual bool DisableContextMenu { get; set; }
		public virtual bool DisableHistory { get; set; }
		public virtual bool AvoidSingleOpening { get; set; }



		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (AvoidDoubleClick)
			{
				JsArgumentsHelper.AddSimpleJs(Page, "QUAVAZO.Utility.AddDisableOnSubmitFor5Seconds();");
			}
			if (DisableHistory)
			{
				// history.forward() moves the browser forward when a forward entry exists, so
				// going Back onto this page moves forward again.
				JsArgumentsHelper.AddSimpleJs(Page, "history.forward();");
			}
			if (DisableContextMenu)
			{
				JsArgumentsHelper.AddSimpleJs(Page, "document.oncontextmenu=function(){ return false; };");
			}
			// Skipped in design mode, in print mode (Mode=PRINT) and in popups (PopupMode=True).
			// Otherwise, when the window is not inside a frame, the browser is sent to a main-page
			// link whose RedirectTo carries the current raw URL. The casts require Page to be a
			// VbpBasePage.
			if (AvoidSingleOpening && !((VbpBasePage)Page).IsDesignMode && ((VbpBasePage)Page).QueryString["Mode"] != "PRINT" && ((VbpBasePage)Page).QueryString["PopupMode"] != "True")
			{
				var singleOpeningResolver = "if(window.location == window.parent.location) { window.location = '" +
					BusinessPlatform.Common.Navigation.NavigationManager.GenerateElementLink(new MainPageNavigationData { RedirectTo = Page.Request.RawUrl }, BusinessPlatform.Common.Navigation.Interfaces.PopupKind.None) + "'; }";
				JsArgumentsHelper.AddSimpleJs(Page, singleOpeningResolver);
			}
		}

		/// <summary>
		/// Only the contents are written, so the control adds no outer element to the markup.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			this.RenderContents(writer);
		}
	}

	[DefaultProperty("DisableContextMenu"), ToolboxData("<{0}:VBPSecurityControl runat=server></{0}:VBPSecurityControl>")]
	public class VBPSecurityControl : SecurityControl
	{

		public override bool DisableContextMenu
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public override bool DisableHistory
		{
			get
			{
				return Page is BusinessPlatform.Common.Web.Interfaces.IVbpBasePage && !((BusinessPlatform.Common.Web.Interfaces.IVbpBasePage)Page).IsDesignMode;
			}
			set
			{
			}
		}
	}
}
