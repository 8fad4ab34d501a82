/*
 * Contract for a filter view that accepts fields, raises search and reset events, and reports
 * control ids in tab order.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters
{
    public interface IFilterView
    {
        void AddFilterField(StandardField filterField);
        event System.EventHandler SearchClick;
        event System.EventHandler ResetListClick;
        List<string> GetTabOrderSortedControlIds();
    }
}
