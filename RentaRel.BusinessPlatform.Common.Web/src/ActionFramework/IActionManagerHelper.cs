/*
 * Contract for asking what an action needs from its ActionData: which list selection it works
 * with, which visitors apply to its button, and an action object prepared with a DynamicContext.
 */
using System.Collections.Generic;

using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.ExecutionContext;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.Framework.Dictionaries;

namespace RentaRel.BusinessPlatform.Common.Web.ActionFramework
{
	public interface IActionManagerHelper
	{
		/// <summary>
		/// In ActionManagerHelper this is true when the action has no SupportedSelectionMode
		/// property, or its value is null or "SelectionIndependent".
		/// </summary>
		bool IsActionSelectionIndependent(ActionData a_data);
		bool IsActionMultiple(ActionData a_data);
		bool IsActionSingle(ActionData a_data);
		List<IVisitor> GetVisitors(ActionData a_data);
		/// <summary>
		/// ActionManagerHelper creates the action for the data, sets its Context property to
		/// a_context and returns the action typed as object.
		/// </summary>
		object PrepareAction(ActionData a_data, DynamicContext a_context);
	}
}
