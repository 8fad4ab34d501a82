using System.Collections.Generic;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// An entry of a web menu with its sub-entries.
  /// </summary>
  public class WebMenuControlItem
  {
    public string Text { get; set; }
    public string Tooltip { get; set; }
    public string Url { get; set; }
    public List<WebMenuControlItem> Items { get; } = new List<WebMenuControlItem>();
  }
}
