using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Container given client behaviour (drag and drop) by page script.
  /// </summary>
  public class ClientBehaviorControl : Panel
  {
  }
}
