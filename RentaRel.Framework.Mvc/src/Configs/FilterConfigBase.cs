/*
 * Builds the global MVC filter list: Register passes GlobalFilters.Filters to every discovered
 * RegisterFilters method. RegisterFiltersBase then adds an exception filter, a global
 * AuthorizeAttribute and, when the SecurityConfig flag is on, a business-operation counter
 * assembled by hand rather than taken from ObjectBuilder.
 */
using System.Web.Mvc;
using RentaRel.Framework.Mvc.Configs.Interfaces;
using RentaRel.Framework.Mvc.ConfigurationSections;
using RentaRel.Framework.Mvc.Filters.BusinessLimits;

namespace RentaRel.Framework.Mvc.Configs
{
    public abstract class FilterConfigBase<TConfig> : Registration<TConfig>
        where TConfig : Registration<TConfig> {
        protected override void Register() {
            Register<IFilterConfig>("RegisterFilters", GlobalFilters.Filters);
        }

        protected virtual void RegisterFiltersBase(GlobalFilterCollection globalFilterCollection) {
            var exceptionFilter = GetExceptionFilter();
            // An override of GetExceptionFilter may return null to add no exception filter at all.
            if (exceptionFilter != null) {
                globalFilterCollection.Add(exceptionFilter);
            }

            // A global AuthorizeAttribute makes every action require an authenticated user unless
            // it opts out.
            globalFilterCollection.Add(new AuthorizeAttribute());

            if (SecurityMvcWebConfigurationSection.Current.EnableBusinessLimitsFilter) {
                globalFilterCollection.Add(GetBusinessLimitsFilter());
            }
        }

        protected virtual IExceptionFilter GetExceptionFilter() {
            return new HandleErrorAttribute();
        }

        private static BusinessOperationCounter GetBusinessLimitsFilter() {
            var businessLimitProvider = new MdBusinessOperationsLimitProvider("BusinessOperationsLimit");
            // The store and filter built here are new instances, separate from any singletons
            // DependencyConfigBase registers in ObjectBuilder.
            var filterAttribute = new CachedBusinessOperationFilter(new AllHttpPostActionsFilter());
            var operationsStore = new MemoryBusinessOperationsStore(businessLimitProvider);
            var currentUser = new HttpContextCurrentUser();
            var audit = new EmptyBusinessOperationAudit();
            return new BusinessOperationCounter(filterAttribute, operationsStore, currentUser, audit);
        }
    }
}
