using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Text box of the control kit.
  /// </summary>
  public class TextBoxControl : TextBox
  {
  }
}
