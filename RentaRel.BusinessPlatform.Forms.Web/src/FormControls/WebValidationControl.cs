/*
 * Validation summary control that shows validation errors for a configured list of control names.
 * On each validation pass it prefixes those names with its own sub-form path and collects messages
 * for matching errors not yet displayed. It stores the messages in ViewState and marks each error
 * as displayed. In Page_PreRenderComplete it renders each message as an encoded Panel and then
 * clears the list. On non-async loads the list is cleared in OnLoad, so messages from an earlier
 * request are not shown again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using VTS2.Base.Data;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
	[ControlDefinition(typeof(ControlValidationSummaryDefinition))]
	public class WebValidationControl : WebBaseControl, Forms.ControlInterfaces.IValidationControl
	{
		private readonly System.Web.UI.WebControls.Label _mLabelToDisplay = new System.Web.UI.WebControls.Label();
		/// <summary>
		/// Full control paths built by PrepareSubFormControlList; each call appends to this list.
		/// </summary>
		private readonly List<string> ControlListWithPrefixes = new List<string>();

		public WebValidationControl(ControlValidationSummaryDefinition a_definition)
			: base(a_definition)
		{
			ControlList = a_definition.ControlList;
		}

		private HashSet<string> MessageList
		{
			get
			{
				// Stored in ViewState so messages collected during validation survive until
				// pre-render; null means nothing was collected.
				return (HashSet<string>)ViewState["CVSMessageList"];
			}
			set
			{
				ViewState["CVSMessageList"] = value;
			}
		}

		public List<string> ControlList { get; set; }

		public override string ValidClientId
		{
			get
			{
				return ClientID;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!((IVbpBasePage)Page).IsAsynchronous)
			{
				// Async requests keep the stored messages; full requests start empty.
				MessageList = null;
			}
			
			base.OnLoad(e);
		}

		protected override void FillControlCollection()
		{
			Controls.Add(_mLabelToDisplay);

			// The subscription is made while the control collection is built, so it has to happen
			// before the form raises DataValidationPreCompleted.
			Form.DataValidationPreCompleted += Form_DataValidationPreCompleted;
		}

		protected override void SetControlVisibility()
		{
			FormControlUtility.SetControlVisibility(ControlHidingMode, this, _mLabelToDisplay);
		}

		public override void Page_PreRenderComplete(object sender, EventArgs e)
		{
			if (!DynamicValue.IsNullOrEmpty(Styles))
			{
				_mLabelToDisplay.CssClass = Styles.GetValue(this);
			}

			// The configured style is used for the message panels; without one, the default
			// "k-form-error k-invalid-msg" classes apply.
			if (MessageList != null && MessageList.Count > 0)
			{
				var cssClass = !DynamicValue.IsNullOrEmpty(Styles)
					? Styles.GetValue(this)
					: "k-form-error k-invalid-msg";

				var children = new WebControl[MessageList.Count];
				var index = 0;

				foreach (var item in MessageList)
				{
					var label = new Panel
					{
						CssClass = cssClass
					};

					// Each message is HTML-encoded before it is added as literal markup.
					label.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(item)));
					Controls.Add(children[index++] = label);
				}

				CssClass = "a-validation";
				FormControlUtility.SetControlVisibility(ControlHidingMode, this, children);
			}

			// Cleared after rendering, so the messages appear once.
			MessageList = null;
			base.Page_PreRenderComplete(sender, e);
		}

		private void Form_DataValidationPreCompleted(object sender, DataValidatedEventArgs e)
		{
			PrepareSubFormControlList();

			// A HashSet means the same message text from several errors is shown once.
			MessageList = new HashSet<string>();

			foreach (var error in e.ErrorList)
			{
				// Errors already claimed by another summary are skipped, because this loop marks
				// an error Displayed when it takes it.
				if (!error.Displayed)
				{
					if (error.CallingControl == null)
					{
                        throw new ArgumentNullException(nameof(error.CallingControl), Resources.Lang.FormsWeb.ControlValidationSummaryFormDataValidationPreCompletedTheCallingControlPropertyIsNullValidationForTheControlCanNotBeContinued);
					}

					if (ControlListWithPrefixes.Contains(error.CallingControl.FullName))
					{
            // In both branches the message is taken only when the two returned containers are
            // equal.
            if (error.CallingControl.AreInTheSameList(this, out WebBaseContainer one, out WebBaseContainer two))
          	{
          		if (one == two) 
          		{
          			MessageList.Add(error.ValidationError);
	              error.Displayed = true;
          		}
          	} 
          	else if (one == two)
          	{
          			MessageList.Add(error.ValidationError);
	              error.Displayed = true;
          	}
					}
				}

			}
		}

		private void PrepareSubFormControlList()
		{
			// Keeps FullName up to and including the last ']'; for example "[Main][Sub]Summary"
			// gives "[Main][Sub]", and a configured name "Email" becomes "[Main][Sub]Email".
			var prefix = FullName.Substring(0, FullName.LastIndexOf(']') + 1);

			ControlListWithPrefixes.AddRange(ControlList.Select(control => prefix + control));
		}

		protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
		{
			var record = base.GetCtlTreeRecord(a_referencedPaths);

			// No extra properties are added to the control tree record beyond the base ones.
			FillCtlTree(record, a_referencedPaths, new Dictionary<string, Func<object>>());

			return record;
		}
	}
}
