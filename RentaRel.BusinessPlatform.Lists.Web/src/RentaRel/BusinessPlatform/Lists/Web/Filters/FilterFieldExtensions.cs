/*
 * Narrows a filter field to StandardField and builds a string key that identifies a standard
 * field.
 */
using System.Linq;
using System.Web;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters
{
  internal static class FilterFieldExtensions
  {
    internal static bool TryGetStandardField(this IFilterField filter, out StandardField field)
    {
      field = filter as StandardField;

      return field != null;
    }

    internal static string Key(this StandardField filter)
    {
      // A StandardFieldFlavour takes precedence, and its Id becomes the key.
      StandardFieldFlavour flavour = filter.Flavour as StandardFieldFlavour;
      // Otherwise the key falls back in order to UniqueID, then FilterName, then the
      // FilterColumn's data field; with no FilterColumn, the FilterColumnList data fields are
      // joined by "|", so fields A and B give "A|B".
      return flavour != null ? flavour.Id.ToString() : (filter.UniqueID ?? filter.FilterName ?? (filter.FilterColumn == null ? string.Join("|", filter.FilterColumnList.Select(a => a.DataBindingDataField)) : filter.FilterColumn.DataBindingDataField));
    }
  }
}
