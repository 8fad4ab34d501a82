using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace RentaRel.BusinessPlatform.Lists.QueryAbstraction {
  /// <summary>
  /// One column a list is sorted by.
  /// </summary>
  [Serializable]
  public class Order {
    public string Field { get; set; }

    public SortDirection Direction { get; set; }
  }

}

namespace RentaRel.BusinessPlatform.Lists.Sql {
  using RentaRel.BusinessPlatform.Lists.QueryAbstraction;

  /// <summary>
  /// The order of a list's records, column by column.
  /// </summary>
  [Serializable]
  public class SortDef {
    public List<Order> Values { get; set; } = new List<Order>();
  }
}
