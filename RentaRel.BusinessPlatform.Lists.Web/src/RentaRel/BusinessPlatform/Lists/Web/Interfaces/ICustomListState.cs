/*
 * Extends IElementState with a list's filters, current page index, sort column and sort order as
 * strings, and selected values, all read-write.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;

namespace RentaRel.BusinessPlatform.Lists.Web.Interfaces
{
    public interface ICustomListState : IElementState
    {
		List<object> Filters { get; set; }
		int CurrentPageIndex { get; set; }
        string SortBy { get; set; }
        string SortOrder { get; set; }
        Collection<object> SelectedValues { get; set; }
    }
}
