using System.Web.UI;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// A container without markup of its own: renders only the controls put into it.
  /// </summary>
  public class EmptyControl : Control
  {
  }
}
