/*
 * Registers global MVC filters by passing the application's collection straight to the shared base
 * registration.
 */
using System.Web.Mvc;
using RentaRel.Framework.Mvc.Configs;
using RentaRel.Framework.Mvc.Configs.Interfaces;

namespace RentaRel.Scheduler.Web
{
    public class FilterConfig : FilterConfigBase<FilterConfig>, IFilterConfig
    {
        public void RegisterFilters(GlobalFilterCollection globalFilterCollection)
        {
            RegisterFiltersBase(globalFilterCollection);
        }
    }
}
