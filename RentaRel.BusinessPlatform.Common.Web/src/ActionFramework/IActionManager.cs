using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Common.Web.ActionFramework
{
	/// <summary>
	/// Runs an action's data in the context it was started in.
	/// </summary>
	public interface IActionManager
	{
		void Execute(ActionData a_data, DynamicContext a_context);
	}
}
