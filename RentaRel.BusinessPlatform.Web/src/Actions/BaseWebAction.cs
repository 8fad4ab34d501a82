/*
 * Base class for web actions that extends the generic action pipeline. Execution is logged before
 * the base Execute runs, and an asynchronous page triggers an extra hook during pre-execution.
 * Helpers check rights and register a client-side confirmation dialog. The action is its own
 * formula value context, so dynamic values such as the right, the confirmation flag and messages
 * are evaluated against it and its Context. Setting Context also records the sender control's
 * unique id, which later navigation reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.ActionFramework.Exceptions;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.ExecutionContext;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Actions.Visitors;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Formula;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Web.Actions
{
	[PartNotDiscoverable]
    [InheritedExport(typeof(BaseWebAction<,>))]
    public class BaseWebAction <T, TR> : BaseAction<T>, IFormulaValueContext, IVisitorProvider, ICancelableAction
        where T : ActionData where TR : WebExecutionContext
	{
        private const string DDM_ACTION_FORCED_HF = "DDM_ACTION_FORCED_HF";

        #region IVisitorProvider

	    /// <summary>
	    /// Visitors applied to the action; derived actions can override this to add or drop some,
	    /// and each call builds a new list.
	    /// </summary>
	    public virtual List<IVisitor> GetVisitors()
	    {
	        return new List<IVisitor>
	                   {
	                       new RightUnavailableInvisible(),
	                       new ConfirmationDialogInitialization(),
                           new AddBreadcrumbVisitor()
	                   };
	    }

	    #endregion

        public virtual FormulaConfiguration Configuration { get; } = new FormulaConfiguration();

        #region ICancelableAction

        public event EventHandler CanceledExecution;

        #endregion

		private TR _context;
		public TR Context
		{
			get { return _context; }
			// Besides storing the context, the setter copies the sender's UniqueID when the sender
			// is a WebControl and leaves null for any other sender.
			set
			{
				_context = value;
				var webControl = value?.Sender as WebControl;
			    _context.SenderUniqueId = webControl?.UniqueID;
			}
		}
        /// <summary>
        /// Exposes Context as the dynamic context used when formulas are evaluated against this
        /// action.
        /// </summary>
        public DynamicContext DynamicContext {
            get {
                return Context;
            }
        }

        protected virtual void FillFormulaConfiguration()
        {
        }

		/// <summary>
		/// Tracking is logged before base.Execute, so the entry is written even if the execution
		/// later fails.
		/// </summary>
		public override  void Execute()
		{
			ActionTracking();
			base.Execute();
		}

		protected override void OnPreExecute() 
		{
			base.OnPreExecute();		
			// The cast expects the current page to implement IVbpBasePage; the hook runs only for
			// asynchronous requests.
			if (((IVbpBasePage)Context.CurrentPage).IsAsynchronous)
			{
				ExecuteIfAsynchronousPage();
			}
		}

		public virtual void ExecuteIfAsynchronousPage()
		{
			
		}

        #region PrivateMethod

        private void ActionTracking()
		{
			Logger.LogInfo("ActionTracking", string.Format(Resources.Lang.Web.WynoanieAkcji01, GetType().Name, GetAdditionalActionInfo()), null,
						   new object());
		}
		protected virtual string GetAdditionalActionInfo() {
			return string.Empty;
		}
        protected virtual bool IsAllowed()
        {
            return true;
        }
		/// <summary>
		/// Returns true when the data has no rights configuration or its right evaluates to no
		/// version id. Otherwise it asks the rights client about that id. On refusal it shows a
		/// shield message and returns false; the message comes from the data when the data provides
		/// one, and is the default access-denied text otherwise.
		/// </summary>
		protected virtual bool CheckRights()
		{
			var rightData = Data as IRightsConfigurable;
			if (rightData == null)
			{
				return true;
			}
			VersionId versionId = rightData.Right?.GetValue(this);
			var rightsClient = ObjectBuilder.GetInstance<Rights.Contracts.IRightsClient>();
			if (versionId == null || rightsClient.CheckRights(versionId.Id))
			{
			    return true;
			}

			var message = Data as IRightsUnavailableMessage;
			UserMessage.ShowShield(message != null ? message.RightsUnavailableMessage.GetValue(this) : Localization.AccessDeniedToExecuteSelectedAction);
		    return false;
		}

	    protected virtual bool CheckDynamicConfirmation()
	    {
	        return true;
	    }

	    protected virtual void OnExecutionCanceled()
	    {
	        CanceledExecution?.Invoke(this, EventArgs.Empty);
	    }

        /// <summary>
        /// Returns true only when a confirmation dialog was registered for this request. It returns
        /// false for data without confirmation settings, and for a static confirmation unless the
        /// control implements ISupportDynamicConfirmation and reports no support. It also returns
        /// false when DisplayConfirmation evaluates to false, which is also its default, and when
        /// the posted hidden field is already "true".
        /// </summary>
        public bool RegisterDynamicConfirmationIfNeeded(Control a_callingControl)
		{
            var confirmableButtonActionData = Data as IConfirmableButtonActionData;
            if (confirmableButtonActionData == null) return false;
            var dynamicConfirmationSupport = a_callingControl as ISupportDynamicConfirmation;
            if ((dynamicConfirmationSupport == null || dynamicConfirmationSupport.IsSupportedDynamicConfirmation) && confirmableButtonActionData.AmIStaticConfirmation())
		    {
		        return false;
		    }

		    if (!DynamicValue.GetValueOrDefault(confirmableButtonActionData.DisplayConfirmation, this, false))
		    {
		        return false;
		    }

		    // The hidden field registered below starts as "false". A post where it comes back as
		    // "true" returns false here, so no second dialog is registered.
		    if (Context.CurrentPage.Request.Form[DDM_ACTION_FORCED_HF] == "true")
		    {
		        return false;
		    }

		    RegisterDynamicConfirmation(a_callingControl);
		    return true;
		}

		/// <summary>
		/// Expects Data to be a ButtonActionData for the confirmation text. The dialog receives the
		/// current postback target and argument together with the script call ActionForced();. The
		/// hidden field is registered against the calling control.
		/// </summary>
		private void RegisterDynamicConfirmation(Control a_callingControl)
		{
		    DialogBoxControl.RegisterMyJs(
                (Data as ButtonActionData).ConfirmationText.GetValue(this),
				Localization.Confirmation,
				HttpContext.Current.Request["__EVENTTARGET"],
				HttpContext.Current.Request["__EVENTARGUMENT"],
				false, 
				true,
                "ActionForced();");

			ClientScriptProxy.Current.RegisterHiddenField(a_callingControl, DDM_ACTION_FORCED_HF, "false");
		}
		#endregion
        #region Static utilities

        /// <summary>
        /// Convert.ToInt32 handles numeric values and strings such as "12", and a null id gives 0.
        /// An InvalidCastException gets a second try with int.TryParse for strings. Any other
        /// failure, such as "abc" raising a format error, ends in ArgumentOutOfRangeException.
        /// </summary>
        protected static int GetId(object elementId)
        {

            try
            {
                return Convert.ToInt32(elementId);
            }
            catch (InvalidCastException)
            {
                if (elementId is string && int.TryParse(elementId as string, out var i)) return i;
            }
            catch
            {
            }
            throw new ArgumentOutOfRangeException("elementId", Resources.Lang.Web.BladPodczasOkreslaniaIdentyfikatoraElementuIdentyfikatorMaNiepoprawnyFormat);
        }
        /// <summary>
        /// Popup, NewTab, Docked and RedirectedPageInNewTab are allowed, CurrentTab and Switch are
        /// refused, and any other value throws.
        /// </summary>
        protected static bool IsFormOpenTypeAllowedForAsynchronousContainer(FormOpenType openType)
        {
	        switch ( openType )
	        {
				case FormOpenType.Popup:
				case FormOpenType.NewTab:
				case FormOpenType.Docked:
				case FormOpenType.RedirectedPageInNewTab:
					return true;
				case FormOpenType.CurrentTab:
				case FormOpenType.Switch:
					return false;
				default:
                    throw new Exception("Unsupported form open type");
	        }
        }
        #endregion
    }
}
