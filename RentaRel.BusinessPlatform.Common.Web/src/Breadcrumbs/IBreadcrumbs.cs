/*
 * Contract for a page's breadcrumbs: BreadcrumbFlag values can be added or removed several at a
 * time, the element id can be replaced, and SetupBreadcrumbs can be run.
 */
using RentaRel.Framework.Mvc.Breadcrumbs;

namespace RentaRel.BusinessPlatform.Common.Web.Breadcrumbs
{
    public interface IBreadcrumbs
    {
        void AddFlags(params BreadcrumbFlag[] flags);

        void RemoveFlags(params BreadcrumbFlag[] flags);

        void ReplaceElementId(object elementId);

        void SetupBreadcrumbs();
    }
}
