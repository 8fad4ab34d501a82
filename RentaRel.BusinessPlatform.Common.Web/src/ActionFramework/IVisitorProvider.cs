/*
 * Supplies the visitors for an action; ActionManagerHelper.GetVisitors casts the created action to
 * this interface.
 */
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Common.Web.ActionFramework
{
	public interface IVisitorProvider
	{
		List<IVisitor> GetVisitors();
	}
}
