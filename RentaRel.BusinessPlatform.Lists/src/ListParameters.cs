using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Attributes;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;
using RentaRel.BusinessPlatform.Lists.Sql;

namespace RentaRel.BusinessPlatform.Lists {
  /// <summary>
  /// What a request asks of a list: which list, which page of how many records, in which order, which rows are
  /// selected and the filters' values. In a page address the values of the grid with index n are carried as
  /// "Ln_Page", "Ln_Sort" (field:asc|field:desc, comma separated), "Ln_SelectedIds" and "Ln_Filters" (| separated).
  /// </summary>
  public class ListParameters {
    [AutoMapControlArguments(true, null, "ListId")]
    public Guid ListId { get; set; }

    [AutoMapControlArguments(false, null, "ControlId")]
    public string ControlId { get; set; }

    [AutoMapControlArguments(false, 1, "Page")]
    public int Page { get; set; }

    [AutoMapControlArguments(false, null, "PageSize")]
    public int PageSize { get; set; }

    public object[] SelectedIds { get; set; } = new object[0];

    public SortDef Sort { get; set; } = new SortDef();

    public List<Filter> Filters { get; set; } = new List<Filter>();

    /// <summary>
    /// A command for the list instead of its records (the user's column settings), with its data.
    /// </summary>
    public string Cmd { get; set; }

    public string Data { get; set; }

    /// <summary>
    /// Nothing asked: no list and no command.
    /// </summary>
    public bool IsEmpty => ListId == Guid.Empty && string.IsNullOrEmpty(Cmd);

    /// <summary>
    /// Reads what a grid's request asks: the values under their control argument names (page 1 when none), the
    /// command and its data, the sort as "field:asc|desc" comma separated; the logical columns it names
    /// (LogicalColumns, comma separated) are added to the list given.
    /// </summary>
    public static ListParameters Parse(HttpRequest a_request, List<string> a_logicalColumns) {
      Guid.TryParse(a_request["ListId"], out var listId);
      var parameters = new ListParameters {
        ListId = listId,
        ControlId = a_request["ControlId"],
        Page = int.TryParse(a_request["Page"], out var page) ? page : 1,
        PageSize = int.TryParse(a_request["PageSize"], out var pageSize) ? pageSize : 0,
        Cmd = a_request["Cmd"],
        Data = a_request["Data"]
      };
      parameters.Sort.Values = ParseSort(a_request["Sort"]);
      a_logicalColumns.AddRange(Split(a_request["LogicalColumns"], ','));
      return parameters;
    }

    private static List<Order> ParseSort(string a_sort) {
      return Split(a_sort, ',').Select(s => s.Split(':')).Select(s => new Order {
        Field = s[0],
        Direction = s.Length > 1 && s[1] == "desc" ? SortDirection.Descending : SortDirection.Ascending
      }).ToList();
    }

    /// <summary>
    /// Reads the values of the grid with the index from a page's query string.
    /// </summary>
    public static ListParameters ParseListsParameters(int a_gridIndex, NameValueCollection a_query) {
      var prefix = "L" + a_gridIndex + "_";
      var parameters = new ListParameters();
      int page;
      parameters.Page = int.TryParse(a_query[prefix + "Page"], out page) ? page : 0;
      parameters.SelectedIds = Split(a_query[prefix + "SelectedIds"], ',').Cast<object>().ToArray();
      parameters.Sort.Values = ParseSort(a_query[prefix + "Sort"]);
      parameters.Filters = Split(a_query[prefix + "Filters"], '|').Select(v => new Filter { Value = v }).ToList();
      return parameters;
    }

    private static string[] Split(string a_value, char a_separator) {
      return string.IsNullOrEmpty(a_value) ? new string[0] : a_value.Split(a_separator);
    }
  }
}
