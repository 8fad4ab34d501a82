using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Actions.VisitorBehavior.AccessDecider;
using RentaRel.BusinessPlatform.Web.Resources;
using RentaRel.VersionServer;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	/// <summary>
	/// Akcja która może być wykonana na listę, pobiera listę docelową, selektor rozpoczynający oraz informacje o tym czy popup ma mieć możliwość
	/// zapisu, czy jest w trybie edycji oraz czy będzie to okno popup czy przekierowanie na danej toolbar'ie. Współpracuje z klasami NavigateToForm i NavigateToList
	/// w celu nawigowania do odpowiedniego formularza.
	/// </summary>
	public class NavigateToListAction : ListAction<NavigateToListActionData>
	{
		#region Public Properties

		/// <summary>
		/// The SelectionNeeded flag decides whether exactly one selected row is required.
		/// </summary>
		public override SelectionMode SupportedSelectionMode
		{
			get
			{
				if (!Data.SelectionNeeded)
				{
					return SelectionMode.SelectionIndependent;
				}

				return SelectionMode.Single;
			}
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Próba wykonania akcji na ktimś ładowanym asynchronicznie
		/// </summary>
		public override void ExecuteIfAsynchronousPage()
		{
			// Partial reloads are allowed only for open types the base class accepts for
			// asynchronous containers.
			if (Context.ReloadKind != ReloadKinds.FullReload &&
				!IsFormOpenTypeAllowedForAsynchronousContainer(Data.FormOpenType))
			{
				throw new System.Exception(
					string.Format(
						"Navigate action with form open type {0} is not supported on asynchronous container.Action details: {1}",
						 Data.FormOpenType, this.GetAdditionalActionInfo()));
			}
		}
		#endregion

		#region Protected Functions

		protected override void ExecuteAction()
		{
			var navData = new ListNavigationData
			{
				Parameters = new InputParameters(Data.Parameters.CalculateParams(this)),
				ListId = GetVersion(Data),
				ActionFilter = Data.ActionFilter.GetValue(this)
			};

			// The selected row becomes the parent of the target list only when a selection is
			// required; otherwise ParentId stays unset.
			if (Data.SelectionNeeded)
			{
				navData.ParentId = Context.ElementId;
			}

			// Scroll is reset only when the list opens in the working panel.
			if (Data.FormOpenType == FormOpenType.WorkingPanel)
			{
				JsArgumentsHelper.AddSimpleJs(Context.CurrentPage, "WebForm_ResetScrollPosition();");
			}
			ActionHelper.NavigateToElement(navData, Data, Context, this);
		}
		#endregion

		#region Private functions

		/// <summary>
		/// Uses the form exception and form message even though a list version is resolved here.
		/// </summary>
		private VersionId GetVersion(NavigateToListActionData a_ladPopup)
		{
			try
			{
				return a_ladPopup.List.GetValue(this);
			}
			catch (System.Exception e)
			{
				throw new FormException(Lang.Web.NieUdaloSieWyznaczycFormularzaNaPodstawieFormuly, e);
			}
		}

		#endregion
	}
}
