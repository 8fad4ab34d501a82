using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Where a page shows its messages to the user; a page that places it gets its messages here.
  /// </summary>
  public class UserMessagesControl : Panel
  {
    public UserMessagesControl()
    {
      CssClass = "CSS_Messages";
    }
  }
}
