/*
 * Detaches the selected rows of a list embedded on a form from the parent element that form shows.
 * It loads the parent data element from the configured version and the context's parent id. It
 * then resolves the child list inside that element from the list data source path, removes each
 * selected id from it, and reports how many were removed.
 */
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.BusinessPlatform.Web.Actions.Messages;
using RentaRel.BusinessPlatform.Web.Resources;
using System.Linq;
using Lang = RentaRel.BusinessPlatform.Web.Resources.Lang;
using UserMessages = RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Web.Actions.ListActions
{
	public class UnlinkElementAction : ListAction<UnlinkElementActionData>
	{
		#region Public Members

		public override SelectionMode SupportedSelectionMode
		{
			get
			{
				return SelectionMode.Multiple;
			}
		}

		#endregion

		#region Protected Members

		protected override bool IsAllowed()
		{
			// A missing parent id stops the action with an error before any data is loaded.
			if (Context.ParentId == null)
			{
				UserMessages.UserMessage.ShowError(Localization.ActionDetachingElementMayBeCalledOnListEmbeddedOnForm, Lang.Web.Blad);
				return false;
			}
			
			return true;
		}

		protected override void ExecuteAction()
		{
			var elementId = GetId(Context.ParentId);

			var parentDataElementVersion = Data.ParentElementVersion.GetValue(this);

			var parentElement = DmHelper.GetDataElement(parentDataElementVersion.Id, elementId, null);

			if (parentElement == null)
			{
				UserMessages.UserMessage.ShowError(Lang.Web.WystapilBladPodczasOdpinaniaElementuNieZaladowanoElementuOdKtoregoMialZostacOdpietyBiezacyElement, Lang.Web.Blad);
				return;
			}
			// The path drops everything up to and including the first dot, e.g. Form.Items becomes
			// Items; with no dot, IndexOf returns -1 and the whole string is kept.
			string listOnFormFullPath = Data.ListDataSource.Substring(Data.ListDataSource.IndexOf('.') + 1);
			var childList = parentElement.Get(listOnFormFullPath);
			if (!(childList is archITekt.Core.Data.IDataList))
			{
				UserMessages.UserMessage.ShowError(Lang.Web.WystapilBladPodczasOdpinaniaElementuListaZKtorejPochodziOdpinanyElementJestZleZdefiniowana, Lang.Web.Blad);
				return;
			}
			var selectedIds = Context.SelectedElements.Select(GetId);
			var unlinkCounter = 0;
			foreach (var selectedId in selectedIds)
			{
				// A failed removal shows an error but does not stop the loop, so the remaining
				// rows are still processed and only successes are counted.
				try
				{
					DmHelper.RemoveById(childList as archITekt.Core.Data.IDataList, selectedId, null);
					unlinkCounter++;
				}
				catch
				{
					UserMessages.UserMessage.ShowError(Lang.Web.WystapilBladPodczasOdpinaniaElementu, Lang.Web.Blad);
				}
			}
			// One removal shows the singular message and more than one shows the plural message;
			// zero removals show no info message.
			if (unlinkCounter == 1)
				UserMessages.UserMessage.ShowInfo(Data.ElementUnlinkedMessage.GetValue(this));
			else if (unlinkCounter > 1)
				UserMessages.UserMessage.ShowInfo(Data.ElementsUnlinkedMessage.GetValue(this));
		}

		#endregion
	}
}
