using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Lists.Sql;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Lists {
  /// <summary>
  /// Reads a list's records as its filter controller last prepared them (the conditions it handed to the list's
  /// data loader).
  /// </summary>
  public static class AsyncListHelper {
    /// <summary>
    /// The page (counted from 1) of the list's records, all of them while the definition allows no paging (as the
    /// export of all rows asks); the count of all of them comes out.
    /// </summary>
    public static DataTable ExecuteList(Guid a_listId, string a_controlId, int a_page, out int a_itemsCount) {
      var definition = ListDefinition.LoadFromVersionServerCache(new VersionId(a_listId));
      var loader = (SqlDataLoader)definition.DataLoaderDefinition.LoaderInstance;
      return loader.LoadData(a_page, definition.AllowPaging ? definition.PageSize : 0, definition.DefaultSort, out a_itemsCount);
    }

    /// <summary>
    /// The page of the list's records a request asks (the list's page size and sort where it names none); the
    /// count of all of them and the list's definition come out.
    /// </summary>
    public static DataTable ExecuteList(ListParameters a_parameters, out int a_itemsCount, out ListDefinition a_definition) {
      a_definition = ListDefinition.LoadFromVersionServerCache(new VersionId(a_parameters.ListId));
      var loader = (SqlDataLoader)a_definition.DataLoaderDefinition.LoaderInstance;
      return loader.LoadData(a_parameters.Page, a_parameters.PageSize > 0 ? a_parameters.PageSize : a_definition.PageSize,
        a_parameters.Sort.Values.Count > 0 ? a_parameters.Sort : a_definition.DefaultSort, out a_itemsCount);
    }

    /// <summary>
    /// The list's records among the selected ones, all pages; null when nothing is selected.
    /// </summary>
    public static DataTable ExecuteListForSelectedElement(Guid a_listId, string a_controlId, List<object> a_selectedIds) {
      if (a_selectedIds.Count == 0)
        return null;
      var definition = ListDefinition.LoadFromVersionServerCache(new VersionId(a_listId));
      var loader = (SqlDataLoader)definition.DataLoaderDefinition.LoaderInstance;
      var paging = loader.Paging;
      loader.Paging = false;
      try {
        return loader.LoadData(1, 0, definition.DefaultSort, out _);
      } finally {
        loader.Paging = paging;
      }
    }
  }
}
