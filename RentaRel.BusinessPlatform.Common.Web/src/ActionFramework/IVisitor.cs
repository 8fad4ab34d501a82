/*
 * Visitor applied to an action button, handed out in lists by IActionManagerHelper.GetVisitors and
 * IVisitorProvider.
 */
using RentaRel.BusinessPlatform.Common.ActionFramework;

namespace RentaRel.BusinessPlatform.Common.Web.ActionFramework
{
	public interface IVisitor
	{
		void Visit(ActionDataButton a_button);
	}
}
