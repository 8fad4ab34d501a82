using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// One tab of a <see cref="TabControl"/>: a panel with its title.
  /// </summary>
  public class TabControlItem : Panel
  {
    public TabControlItem()
    {
      CssClass = "CSS_TabItem";
    }

    public string Title { get; set; }
  }
}
