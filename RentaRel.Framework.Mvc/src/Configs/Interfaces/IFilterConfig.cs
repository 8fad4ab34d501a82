/*
 * Contract for a type that adds filters to MVC's global filter collection.
 */
using System.Web.Mvc;

namespace RentaRel.Framework.Mvc.Configs.Interfaces
{
	public interface IFilterConfig
	{
		void RegisterFilters(GlobalFilterCollection globalFilterCollection);
	}
}
