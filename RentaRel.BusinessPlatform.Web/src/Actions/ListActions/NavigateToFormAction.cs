/*
 * Opens a configured form from a list, either for the selected row or for a destination element id
 * computed from the action data. IsAllowed checks the configuration and, when a destination id is
 * configured, evaluates it once and caches it in m_destinationElementId. ExecuteAction then reuses
 * that cached id and builds FormNavigationData with the evaluated form version, mode, open type
 * and parameters. It hands that data to ActionHelper.NavigateToElement. Partial reloads are
 * accepted only for open types that IsFormOpenTypeAllowedForAsynchronousContainer approves.
 */
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Actions.Messages;
using RentaRel.BusinessPlatform.Web.Resources;
using RentaRel.VersionServer;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;
using UserMessages = RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	/// <summary>
	/// Akcja która może być wykonana na liste, pobiera formularz docelowy, jego id elementu do wyświetlenia oraz informacje o tym czy popup ma mieć możliwość
	/// zapisu, czy jest w trybie edycji oraz czy będzie to okno popup czy przekierowanie na danej toolbar'ie. Współpracuje z klasami NavigateToForm i NavigateToList
	/// w celu nawigowania do odpowiedniego formularza.
	/// </summary>
	public class NavigateToFormAction : ListAction<NavigateToFormActionData>
	{
		#region Public Properties

		public override SelectionMode SupportedSelectionMode
		{
			get
			{
				// A destination id taken from the list selection makes the action need exactly one
				// selected row; any other source makes it selection independent.
				if (Data.DestinationElementId is ListSelectedDynamicValue)
				{
					return SelectionMode.Single;
				}

				return SelectionMode.SelectionIndependent;
			}
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Próba wykonania akcji na ktimś ładowanym asynchronicznie
		/// </summary>
		public override void ExecuteIfAsynchronousPage()
		{
			if (Context.ReloadKind != ReloadKinds.FullReload &&
				!IsFormOpenTypeAllowedForAsynchronousContainer(Data.FormOpenType))
			{
				throw new System.Exception(
					string.Format(
						"Navigate action with form open type {0} is not supported on asynchronous container. Action details: {1}",
						Data.FormOpenType, this.GetAdditionalActionInfo()));
			}
		}

		#endregion

		#region Protected Members

		protected override bool IsAllowed()
		{
			if (Data.Form == null)
			{
				UserMessages.UserMessage.ShowError(Lang.Web.PodczasKonfiguracjiAkcjiNieZostalWskazanyDocelowyFormularz);
				return false;
			}
			if (SupportedSelectionMode != SelectionMode.SelectionIndependent && Context.ElementId == null)
			{
				UserMessages.UserMessage.ShowWarning(Lang.Web.BrakZdefiniowanegoElementu, string.Empty);
				return false;
			}
			// A selected row whose id resolves to 0 is rejected with a warning before any
			// navigation is built.
			if (SupportedSelectionMode != SelectionMode.SelectionIndependent && GetId(Context.ElementId) == 0)
			{
				UserMessages.UserMessage.ShowWarning(Localization.ElementHasNotBeenSaved, string.Empty);
				return false;
			}
			if (!Data.DestinationElementId.IsNullOrEmpty())
			{
				// The evaluated id is cached here for ExecuteAction; a result of 0 or a negative
				// number stops the action with an error.
				if ((m_destinationElementId = Data.DestinationElementId.GetValue(this)) <= 0)
				{
					UserMessages.UserMessage.ShowError(Lang.Web.IdentyfikatorElementuDocelowegoMusiBycWiekszyOd0);
					return false;
				}
			}
			return true;
		}

		#endregion

		#region Protected Functions

		protected override void ExecuteAction()
		{
			// Id choice: an EmptyValue<int> destination gives -1; otherwise the id cached by
			// IsAllowed wins. When none was cached, the selected row's id is used, e.g. no
			// configured destination and a selected row with id 42 gives 42.
			var id = (Data.DestinationElementId?.GetType() == typeof (EmptyValue<int>))
				? -1
				: m_destinationElementId ?? GetId(Context.ElementId);
			var parameters = new InputParameters(Data.Parameters.CalculateParams(this));
			var navigationData = new FormNavigationData
			{
				FormId = GetVersion(Data),
				ElementId = id,
				FormMode = Data.Mode.GetValue(this),
				FormOpenType = Data.FormOpenType,
				Parameters = parameters
			};
			// Every open type except NewOreExistedWindow resets the page scroll position before
			// navigating.
			if (Data.FormOpenType !=  FormOpenType.NewOreExistedWindow)
			{ 				
				JsArgumentsHelper.AddSimpleJs(Context.CurrentPage, "WebForm_ResetScrollPosition();");
			}
			ActionHelper.NavigateToElement(navigationData,
			Data,
			Context,
			this);
		}

		#endregion

		#region Private functions

		/// <summary>
		/// Any failure while evaluating the form formula is rethrown as a FormException, with the
		/// original exception kept as its inner exception.
		/// </summary>
		private VersionId GetVersion(NavigateToFormActionData a_ladPopup)
		{
			try
			{
				return a_ladPopup.Form.GetValue(this);
			}
			catch (System.Exception e)
			{
				throw new FormException(Lang.Web.NieUdaloSieWyznaczycFormularzaNaPodstawieFormuly, e);
			}
		}

		#endregion

		#region Private members

		private int? m_destinationElementId;

		#endregion
	}
}
