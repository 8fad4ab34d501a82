/*
 * Choose button for a relation-change popup. It shows only when the page's current navigation
 * control is a list at navigator index 0, or a form for the expected record structure. On click it
 * checks the selection, stores the chosen ids in the session and closes the popup. Visibility and
 * the click handler both rely on IsValid, and each read of Selecteditem recomputes the ids from
 * the current control.
 */
using System;
using System.Globalization;
using System.Linq;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Web.Interfaces;
using RentaRel.BusinessPlatform.Web.Navigation.Interfaces.Controls;
using RentaRel.BusinessPlatform.Web.Navigation.Utils;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Controls.Specific
{
	public class RelationChangeAcceptButton : LinkButtonWithIcon
	{
		public Guid RelationElementKey { get; set; }
		public Guid RelationElementStructureId { get; set; }
		public Callback Callback { get; set; }

		protected IVBPNavigationPage NavigationPage => Page as IVBPNavigationPage;
		protected IListNavigationControl ListControl => NavigationPage.CurrentControl as IListNavigationControl;
		protected IFormNavigationControl FormControl => NavigationPage.CurrentControl as IFormNavigationControl;
		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, this reads as: (a list is current and
		/// ControlIndex is 0) or (a form is current and its record spec version id equals
		/// RelationElementStructureId).
		/// </summary>
		private bool IsValid
		{
			get
			{
				var formControl = FormControl;
				var versionId = DmHelper.GetVersionId(formControl?.View.ActualForm.DataAccess.Element.RecordSpec);
				return ListControl != null && NavigationPage.Navigator.ControlIndex == 0 || formControl != null && versionId == RelationElementStructureId;
			}
		}

		/// <summary>
		/// List selections take precedence; otherwise a form element counts only when its Id is
		/// positive, so an unsaved form yields null.
		/// </summary>
		protected string[] Selecteditem
		{
			get
			{
				if (ListControl != null && ListControl.View.SelectedElements.Length != 0)
				{
					return ListControl.View.SelectedElements.Select(x => x.ToString()).ToArray();
				}
				if (FormControl != null && FormControl.View.ActualForm.DataAccess.Element.Id > 0)
				{
					return new[] { (FormControl.View.ActualForm.DataAccess.Element.Id.ToString(CultureInfo.InvariantCulture)) };
				}
				return null;
			}
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Click += RelationChangeAcceptButton_Click;
		}

		protected override void OnPreRender(EventArgs e)
		{
			DestinationContainerName = "F";

			base.OnPreRender(e);
			Visible = IsValid;
			if (ListControl != null)
			{
				// Appended to any existing onclick: when DisplaySelectionStatus returns false in
				// the browser, preventDefault stops the click before it posts back.
				Attributes["onclick"] += string.Format("if(!DisplaySelectionStatus('{0}', '{1}', '{2}', '{3}'))event.preventDefault();",
					ListControl.View.GridId,
					ListControl.View.ListDefinition.RowNotSelectedMessage
						.GetValue(ListControl.View),
					ListControl.View.ListDefinition.RowNotSelectedMessageType,
					ListControl.View.ListDefinition.EmptyListMessage.GetValue(ListControl.View));
			}
		}

		private void RelationChangeAcceptButton_Click(object sender, EventArgs e)
		{
			// Guards the server side against a posted click in a state where the button would not
			// have been shown.
			if (!IsValid)
			{
				throw new Exception("Change relation attempt is not supported. Check control type or control properties.");
			}
			if (Selecteditem == null || Selecteditem.Length == 0)
			{
				UserMessage.ShowWarning(ListControl != null
					? ListControl.View.ListDefinition.RowNotSelectedMessage.GetValue(ListControl.View)
					: Localization.ElementHasNotBeenSaved);
				return;
			}
			// More than one item is accepted only when the current navigation data is
			// ChangeRelationNavigationData with AllowMultipleSelection set.
			if (Selecteditem.Length > 1)
			{
				if (NavigationPage.CurrentNavigationData is ChangeRelationNavigationData)
				{
					if (!((ChangeRelationNavigationData)NavigationPage.CurrentNavigationData).AllowMultipleSelection)
					{
						UserMessage.ShowWarning(Localization.YouMustChooseOneElement);
						return;
					}
				}
				else
				{
					UserMessage.ShowWarning(Localization.YouMustChooseOneElement);
					return;
				}
			}
			// Overridable hook; the base class accepts every choice.
			if (!IsChosenElementValid())
			{
				return;
			}
			var script = string.Empty;
			if (Callback != null && Selecteditem != null && Selecteditem.Length != 0)
			{
				// Only the first item fills #selectedItems#. With [12, 15] selected, the callback
				// script gets 12, while the session entry below receives both ids.
				script = CallbackHelper.GetScript(Callback).Replace("#selectedItems#", Selecteditem[0]);
			}
			Page.Session[RelationElementKey.ToString()] = Selecteditem;
			// The callback script, then VBP.ClosePopup, runs once the DOM is ready.
			Page.ClientScript.RegisterClientScriptBlock(GetType(), "close", "$(function() { " + script + ";VBP.ClosePopup(); });", true);
		}

		protected virtual bool IsChosenElementValid()
		{
			return true;
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			// The label is reset to the localized Choose text on every render.
			Text = Localization.Choose;
			base.Render(writer);
		}
	}

}
